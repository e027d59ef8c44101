/*
 * Checks the in-play pause menu. While paused, the timer and the wheel stand still. Resume lets
 * time run again, retry restarts the stage at zero, and exit returns to the map with the menu
 * music.
 */
using UnityEngine;
using Xunit;

public class PauseTests {

	[Fact]
	public void PauseStopsTheGameAndItsMenuResumesRetriesOrExits() {
		using (Run run = new Run()) {
			run.Do("click startButton", "click eggButton:0", "wait 0.1", "click pauseButton");
			string picture = run.Show();
			Assert.NotNull(Run.Line(picture, "resumeButton"));
			Assert.NotNull(Run.Line(picture, "retryButton"));
			Assert.NotNull(Run.Line(picture, "exitButton"));
			float angle = Run.Find<Wheel>("wheelPanel").angle;
			run.Do("wait 1.2");
			Assert.EndsWith("\"0s\"", Run.Line(run.Show(), "timeLabel"));
			Assert.Equal(angle, Run.Find<Wheel>("wheelPanel").angle);

			run.Do("click resumeButton", "wait 1.2");
			picture = run.Show();
			Assert.Null(Run.Line(picture, "resumeButton"));
			Assert.EndsWith("\"1s\"", Run.Line(picture, "timeLabel"));

			// Retry restarts the clock and closes the menu, so 0.1 s later the label reads 0s
			// again.
			run.Do("click pauseButton", "click retryButton", "wait 0.1");
			picture = run.Show();
			Assert.Null(Run.Line(picture, "resumeButton"));
			Assert.EndsWith("\"0s\"", Run.Line(picture, "timeLabel"));

			string printed = run.Do("click pauseButton", "click exitButton");
			Assert.Contains("[audio] play Sounds/mainBGMSound (loop)", printed);
			picture = run.Show();
			Assert.NotNull(Run.Line(picture, "eggButton:0"));
			Assert.Null(Run.Line(picture, "stageLabel"));
		}
	}
}
