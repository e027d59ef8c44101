/*
 * Plays stage 1 from the map and checks the shooting rules. A drag aims, release shoots, and the
 * change button swaps the first two ready bubbles. Three or more of a colour burst and what hung
 * on them falls, while fewer matches only stick. A bubble is lost after five wall bounces, and
 * three bubbles fly in when fewer than two are ready. Most tests stop the wheel and repaint it so
 * that a straight-up shot lands at a known cell.
 */
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;

public class PlayTests {

	[Fact]
	public void TappingAnEggPlaysItsStage() {
		using (Run run = new Run()) {
			string printed = run.Do("click startButton", "click eggButton:0");
			Assert.Contains("[audio] play Sounds/playBGMSound (loop)", printed);
			string picture = run.Show();
			Assert.EndsWith("\"1\"", Run.Line(picture, "stageLabel"));
			Assert.EndsWith("\"0%\"", Run.Line(picture, "clearedLabel"));
			Assert.EndsWith("\"0s\"", Run.Line(picture, "timeLabel"));
			Assert.EndsWith("Images/Game/cage", Run.Line(picture, "cageBackImage"));
			Assert.DoesNotContain("eggButton", picture);
			for (int i = 0; i < 5; i++) {
				Assert.NotNull(Run.Line(picture, "BubbleReady:" + i));
			}
			// Counts every filled cell of the 21 by 21 grid. The label shows that count as both
			// remaining and total, as in "30/30".
			int bubbles = 0;
			for (int i = -10; i <= 10; i++) {
				for (int j = -10; j <= 10; j++) {
					bubbles += Run.Cell(i, j).color > 0 ? 1 : 0;
				}
			}
			Assert.EndsWith("\"" + bubbles + "/" + bubbles + "\"", Run.Line(picture, "bubblesLabel"));
			Assert.True(bubbles > 20);

			// One second of play moves the timer and also the wheel, which spins with no shot
			// fired.
			float angle = Run.Find<Wheel>("wheelPanel").angle;
			run.Do("wait 1.1");
			Assert.EndsWith("\"1s\"", Run.Line(run.Show(), "timeLabel"));
			Assert.NotEqual(angle, Run.Find<Wheel>("wheelPanel").angle);
		}
	}

	[Fact]
	public void DraggingAimsAndReleasingShootsABubbleThatSticksAndTurnsTheWheel() {
		using (Run run = new Run()) {
			run.Do("click startButton", "click eggButton:0");
			Run.StopWheel();
			// Every filled cell takes colour 1 and the shot colour 2, so nothing can burst and the
			// shot only sticks.
			Run.Paint((i, j) => 1);
			Run.Find<Bubble>("BubbleReady:0").color = 2;
			// Dragging 100 pixels right of the press point turns the shooter and shows the aiming
			// guide.
			run.Do("press 375 667", "drag 475 667");
			Assert.NotEqual(0, GameObject.Find("shooterObject").transform.localRotation.z);
			Assert.Contains("guideObject:0", run.Show());
			string printed = run.Do("release", "wait 0.5");
			Assert.Contains("[audio] Sounds/bubbleStickSound", printed);
			string picture = run.Show();
			Assert.DoesNotContain("guideObject:0", picture);
			// A shot that sticks uses up a ready bubble, leaving four, and its landing sets the
			// wheel turning.
			Assert.Null(Run.Line(picture, "BubbleReady:4"));
			Assert.NotEqual(0, Run.Find<Wheel>("wheelPanel").angularVelocity);
		}
	}

	[Fact]
	public void ChangeButtonSwapsTheFirstTwoReadyBubbles() {
		using (Run run = new Run()) {
			run.Do("click startButton", "click eggButton:0");
			Run.Find<Bubble>("BubbleReady:0").color = 1;
			Run.Find<Bubble>("BubbleReady:1").color = 2;
			run.Do("click changeButton");
			Assert.Equal(2, Run.Find<Bubble>("BubbleReady:0").color);
			Assert.Equal(1, Run.Find<Bubble>("BubbleReady:1").color);
			// The swapped bubble is shown at the first ready slot, screen point 375, 267.
			Assert.Contains("BubbleReady:0 (375, 267)", run.Show());
		}
	}

	[Fact]
	public void ShotBurstsThreeOfItsColourAndWhatHungOnThemFalls() {
		using (Run run = new Run()) {
			run.Do("click startButton", "click eggButton:0");
			Run.StopWheel();
			// Both colours lie in 1 to 3 and differ from the cage's colour and from each other;
			// for example, cage 2 gives shot 3 and other 1.
			int shot = Run.CageColour % 3 + 1;
			int other = shot % 3 + 1;
			Run.Paint((i, j) => j == -3 ? shot : other);
			// Paint recolours only filled cells, so this fills (2, -4), a bubble the test expects
			// to fall with the bursting row.
			Run.Cell(2, -4).color = other;
			// The shot lands at (0, -4) beside row -3. Cells -2 to 1 of that row burst with the
			// shot, (2, -4) falls, and (0, -2) in the other colour stays.
			string printed = run.ShootUp(shot);
			Assert.Contains("Sounds/bubbleBurst", printed);
			for (int i = -2; i <= 1; i++) {
				Assert.Equal(0, Run.Cell(i, -3).color);
			}
			Assert.Equal(0, Run.Cell(2, -4).color);
			Assert.Equal(0, Run.Cell(0, -4).color);
			Assert.Equal(other, Run.Cell(0, -2).color);
			// After a burst the fifth ready bubble is still there, unlike after a shot that only
			// sticks.
			Assert.NotNull(Run.Line(run.Show(), "BubbleReady:4"));
		}
	}

	[Fact]
	public void ShotTouchingOnlyOneOfItsColourSticks() {
		using (Run run = new Run()) {
			run.Do("click startButton", "click eggButton:0");
			Run.StopWheel();
			int shot = Run.CageColour % 3 + 1;
			int other = shot % 3 + 1;
			// Only (0, -3) matches the shot, so just two of a colour touch and neither bursts.
			Run.Paint((i, j) => j == -3 && i == 0 ? shot : other);
			string printed = run.ShootUp(shot);
			Assert.Contains("[audio] Sounds/bubbleStickSound", printed);
			Assert.Equal(shot, Run.Cell(0, -4).color);
			Assert.Equal(shot, Run.Cell(0, -3).color);
		}
	}

	[Fact]
	public void BubbleIsLostAfterFiveBouncesOffTheWalls() {
		using (Run run = new Run()) {
			run.Do("click startButton", "click eggButton:0");
			// The wheel is emptied, the cage's own cell included, so the shot meets only the
			// walls.
			Run.Paint((i, j) => 0);
			Run.Cell(0, 0).color = 0;
			string printed = run.Do("press 475 667", "release", "wait 1.5");
			Assert.Contains("[audio] Sounds/bubbleWallSound", printed);
			// The fifth ready bubble is still shown after 1.5 s. It is gone once five wall sounds,
			// counted over the whole output, have played.
			Assert.NotNull(Run.Line(run.Show(), "BubbleReady:4"));
			run.Do("wait 1.5");
			Assert.Equal(5, Regex.Matches(run.Output, "bubbleWallSound").Count);
			Assert.Null(Run.Line(run.Show(), "BubbleReady:4"));
		}
	}

	[Fact]
	public void WhenFewerThanTwoAreReadyThreeBubblesFlyInAndJoinTheWheel() {
		using (Run run = new Run()) {
			run.Do("click startButton", "click eggButton:0");
			Run.StopWheel();
			int wheel = Run.CageColour;
			Run.Paint((i, j) => wheel);
			for (int shot = 0; shot < 4; shot++) {
				// Alternating two colours that both differ from the wheel makes all four shots
				// stick and leaves one ready bubble; for example, wheel 1 gives shots 2, 3, 2, 3.
				run.ShootUp(shot % 2 == 0 ? wheel % 3 + 1 : (wheel + 1) % 3 + 1);
			}
			Assert.NotNull(GameObject.Find("BubbleRandom:0"));
			string bubbles = Run.Line(run.Show(), "bubblesLabel");
			run.Do("wait 1");
			string picture = run.Show();
			Assert.Null(GameObject.Find("BubbleRandom:0"));
			Assert.NotNull(Run.Line(picture, "BubbleReady:4"));
			// The text between the quotes, such as "30/45", gives the remaining count 30. After
			// the fly-in, that count must be three higher.
			int before = int.Parse(bubbles.Split('"')[1].Split('/')[0]);
			Assert.StartsWith("bubblesLabel (160, 142) \"" + (before + 3) + "/", Run.Line(picture, "bubblesLabel"));
		}
	}
}
