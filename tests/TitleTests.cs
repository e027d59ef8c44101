/*
 * Checks the title screen that a fresh run builds: its picture and buttons, the menu music and
 * Play Games sign-in. It also checks the OpenCount kept in the data folder and the sound setting
 * saved across runs. The Play Games and store buttons are covered, and clicks on inactive or
 * unknown names must print a message and change nothing.
 */
using UnityEngine;
using Xunit;

public class TitleTests {

	[Fact]
	public void TitleShowsItsButtonsPlaysMusicSignsInAndCountsOpens() {
		string data;
		using (Run run = new Run()) {
			data = run.Data;
			string picture = run.Show();
			// The point 375, 667 is the centre of the default 750 by 1334 screen.
			Assert.Contains("Intro (375, 667) Images/Main/intro", picture);
			Assert.Contains("startButton (375, 667) Images/Main/intro_start", picture);
			Assert.Contains(") Images/Main/bt_graph", Run.Line(picture, "leaderBoardButton"));
			Assert.Contains(") Images/Main/bt_rank", Run.Line(picture, "achievementButton"));
			Assert.Contains(") Images/Main/bt_star", Run.Line(picture, "reviewButton"));
			Assert.Contains(") Images/Main/bt_sound_on_1", Run.Line(picture, "soundButton"));
			Assert.Contains("[audio] play Sounds/mainBGMSound (loop)", run.Output);
			Assert.Contains("[play games] signed in", run.Output);
			Assert.Equal(1, SecurityPlayerPrefs.GetInt("OpenCount", 0));
		}
		// A second run on the same folder raises OpenCount to 2.
		using (new Run(data)) {
			Assert.Equal(2, SecurityPlayerPrefs.GetInt("OpenCount", 0));
		}
	}

	[Fact]
	public void SoundButtonTurnsSoundOffAndOnAcrossRuns() {
		string data;
		using (Run run = new Run()) {
			data = run.Data;
			string printed = run.Do("click soundButton");
			Assert.Contains("[audio] stop Sounds/mainBGMSound", printed);
			// Turning sound off stops the music and plays no click sound.
			Assert.DoesNotContain("clickSound", printed);
			Assert.EndsWith("Images/Main/bt_sound_off_1", Run.Line(run.Show(), "soundButton"));
		}
		using (Run run = new Run(data)) {
			// With sound saved off, the next run starts no audio at all.
			Assert.DoesNotContain("[audio] play", run.Output);
			Assert.EndsWith("Images/Main/bt_sound_off_1", Run.Line(run.Show(), "soundButton"));
			string printed = run.Do("click soundButton");
			Assert.Contains("[audio] play Sounds/mainBGMSound (loop)", printed);
			Assert.EndsWith("Images/Main/bt_sound_on_1", Run.Line(run.Show(), "soundButton"));
		}
	}

	[Fact]
	public void LeaderboardAndAchievementButtonsShowThePlayGamesUIs() {
		using (Run run = new Run()) {
			// Before any report, the leaderboard has no score and no achievement is listed.
			Assert.Contains("[play games] leaderboard LEADERBOARD_STAGE_ID: no score yet", run.Do("click leaderBoardButton"));
			Assert.Contains("[play games] achievements: none yet", run.Do("click achievementButton"));
		}
	}

	[Fact]
	public void ReviewButtonOpensTheStorePage() {
		using (Run run = new Run()) {
			Assert.Contains("[open url] https://play.google.com/store/apps/details?id=com.midalio.bubblespinner", run.Do("click reviewButton"));
		}
	}

	[Fact]
	public void ClickOnAnInactiveOrUnknownButtonChangesNothing() {
		using (Run run = new Run()) {
			string before = run.Show();
			// eggButton:0 is active only on the map and Intro is not a button, so both clicks
			// print a message and the picture stays the same.
			Assert.Contains("no active button named eggButton:0", run.Do("click eggButton:0"));
			Assert.Contains("no active button named Intro", run.Do("click Intro"));
			Assert.Equal(before, run.Show());
		}
	}
}
