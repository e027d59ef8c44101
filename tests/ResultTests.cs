/*
 * Plays stages to their end with Run.Clear and Run.Fail and checks the result panel and what is
 * saved. Stars follow the share of bubbles cleared, and stageID records the stage reached.
 * Leaderboard reports come only for a newly cleared stage, and a theme's achievement comes on its
 * last stage. The failed panel offers retry and back. Clear keeps the chosen cells in a colour
 * that cannot burst, so keeping some lowers the cleared share.
 */
using UnityEngine;
using Xunit;

public class ResultTests {

	[Fact]
	public void ClearingAStageFreesTheBirdSavesItsStarsAndUnlocksTheNext() {
		using (Run run = new Run()) {
			run.Do("click startButton", "click eggButton:0");
			// Keeping no cell clears everything. Stage 1 reports stage score 1 and star total 3,
			// and stageID moves to 2.
			string printed = run.Clear((i, j) => false);
			Assert.Contains("[audio] Sounds/bird", printed);
			Assert.Contains("[audio] Sounds/stageWinSound", printed);
			Assert.Contains("[play games] score 1 reported to LEADERBOARD_STAGE_ID", printed);
			Assert.Contains("[play games] score 3 reported to LEADERBOARD_STAR_ID", printed);
			Assert.DoesNotContain("[ads]", printed);
			string picture = run.Show();
			Assert.EndsWith("Images/Game/play_end_pop_bg1", Run.Line(picture, "resultBg"));
			Assert.EndsWith("\"1\"", Run.Line(picture, "resultStageLabel"));
			Assert.EndsWith("\"100%\"", Run.Line(picture, "resultClearedValueLabel"));
			Assert.NotNull(Run.Line(picture, "resultStar3"));
			Assert.NotNull(Run.Line(picture, "resultNextButton"));
			Assert.Equal(2, SecurityPlayerPrefs.GetInt("stageID", 0));
			Assert.Equal(3, SecurityPlayerPrefs.GetInt("stageStar:1", 0));

			run.Do("click resultBackButton");
			picture = run.Show();
			// Back on the map, stage 1 shows as passed (stage_egg2) and stage 2 as current
			// (stage_egg4).
			Assert.EndsWith("Images/Map/stage_egg2", Run.Line(picture, "eggButton:0"));
			Assert.EndsWith("Images/Map/stage_egg4", Run.Line(picture, "eggButton:1"));
			Assert.NotNull(Run.Line(picture, "eggStar3:0"));
			Assert.EndsWith("\"3\"", Run.Line(picture, "starLabel"));
			run.Do("click eggButton:1");
			Assert.EndsWith("\"2\"", Run.Line(run.Show(), "stageLabel"));
		}
	}

	[Fact]
	public void StarsFollowTheClearedShareAndOnlyANewStageMovesProgress() {
		using (Run run = new Run(Run.Saved(("stageID", 2), ("stageStar:1", 3)))) {
			run.Do("click startButton", "click eggButton:0");
			// Keeping two cells gives two stars. Replaying stage 1 below the saved stageID reports
			// nothing and leaves the saved 3 stars and stageID 2 as they were.
			string printed = run.Clear((i, j) => j == 1 && (i == 0 || i == -1));
			Assert.DoesNotContain("LEADERBOARD", printed);
			string picture = run.Show();
			Assert.NotNull(Run.Line(picture, "resultStar2"));
			Assert.Null(Run.Line(picture, "resultStar3"));
			Assert.Equal(3, SecurityPlayerPrefs.GetInt("stageStar:1", 0));
			Assert.Equal(2, SecurityPlayerPrefs.GetInt("stageID", 0));

			run.Do("click resultNextButton");
			Assert.Null(Run.Line(run.Show(), "resultBg"));
			// Keeping every cell with j >= 1 gives one star. The star total reported is 3 from
			// stage 1 plus 1, so 4, and stageID moves to 3.
			printed = run.Clear((i, j) => j >= 1);
			Assert.Contains("[play games] score 2 reported to LEADERBOARD_STAGE_ID", printed);
			Assert.Contains("[play games] score 4 reported to LEADERBOARD_STAR_ID", printed);
			picture = run.Show();
			Assert.EndsWith("\"2\"", Run.Line(picture, "resultStageLabel"));
			Assert.NotNull(Run.Line(picture, "resultStar1"));
			Assert.Null(Run.Line(picture, "resultStar2"));
			Assert.Equal(1, SecurityPlayerPrefs.GetInt("stageStar:2", 0));
			Assert.Equal(3, SecurityPlayerPrefs.GetInt("stageID", 0));
		}
	}

	[Fact]
	public void ClearingTheLastStageOfAThemeUnlocksItsAchievementAndTheLastStageHasNoNext() {
		// Stage 27 is the last egg of theme 1, so clearing it completes ACHIEVEMENT_ID_1.
		using (Run run = new Run(Run.Saved(("stageID", 27)))) {
			run.Do("click startButton", "click eggButton:26");
			Assert.Contains("[play games] achievement ACHIEVEMENT_ID_1 at 100%", run.Clear((i, j) => false));
			// Goes back to the title through theme 2, stage 28, pause and exit, where the Play
			// Games views list the achievement and the score of 27.
			run.Do("click resultBackButton", "click nextButton", "click eggButton:0", "click pauseButton", "click exitButton", "click backButton");
			Assert.Contains("[play games] achievements: ACHIEVEMENT_ID_1 100%", run.Do("click achievementButton"));
			Assert.Contains("[play games] leaderboard LEADERBOARD_STAGE_ID: 27", run.Do("click leaderBoardButton"));
		}
		// Stage 216 is egg 26 of theme 8 (7 * 27 + 27). It shows no next button, yet stageID still
		// moves to 217.
		using (Run run = new Run(Run.Saved(("stageID", 216)))) {
			run.Do("click startButton", "click eggButton:26");
			Assert.Contains("[play games] achievement ACHIEVEMENT_ID_8 at 100%", run.Clear((i, j) => false));
			Assert.Null(Run.Line(run.Show(), "resultNextButton"));
			Assert.Equal(217, SecurityPlayerPrefs.GetInt("stageID", 0));
		}
	}

	[Fact]
	public void TooManyBubblesFailTheStageWithRetryAndBack() {
		using (Run run = new Run()) {
			run.Do("click startButton", "click eggButton:0");
			// Fail fills row 10 and shoots a colour that bursts nothing, and a failed stage 1
			// requests no interstitial.
			string printed = run.Fail();
			Assert.Contains("[audio] Sounds/stageFailSound", printed);
			Assert.DoesNotContain("[ads]", printed);
			string picture = run.Show();
			Assert.EndsWith("Images/Game/play_end_pop_bg2", Run.Line(picture, "resultBg"));
			Assert.Null(Run.Line(picture, "resultStar1"));
			Assert.Null(Run.Line(picture, "resultNextButton"));
			Assert.Contains("%\"", Run.Line(picture, "resultClearedValueLabel"));

			// Retry restarts the stage at 0%. A second fail and back return to the map with stage
			// 1 still current.
			run.Do("click resultRetryButton");
			picture = run.Show();
			Assert.Null(Run.Line(picture, "resultBg"));
			Assert.EndsWith("\"0%\"", Run.Line(picture, "clearedLabel"));
			run.Fail();
			run.Do("click resultBackButton");
			picture = run.Show();
			Assert.EndsWith("Images/Map/stage_egg4", Run.Line(picture, "eggButton:0"));
			Assert.Null(Run.Line(picture, "resultBg"));
			// The default of 1 lets this pass whether stageID was never saved or was saved as 1.
			Assert.Equal(1, SecurityPlayerPrefs.GetInt("stageID", 1));
		}
	}
}
