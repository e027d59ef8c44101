/*
 * With stage 6 saved on a 640 by 960 screen, opening the map and failing a stage each request an
 * interstitial and show the banner, and starting a stage hides it.
 */
using Xunit;

public class AdsTests {

	[Fact]
	public void SmallScreenShowsTheBannerOnTheMapAndResultsAndHidesItInPlay() {
		using (Run run = new Run(Run.Saved(("stageID", 6)), 640, 960)) {
			string printed = run.Do("click startButton");
			Assert.Contains("[ads] interstitial requested", printed);
			Assert.Contains("[ads] banner shown", printed);
			Assert.Contains("[ads] banner hidden", run.Do("click eggButton:5"));
			printed = run.Fail();
			Assert.Contains("[ads] interstitial requested", printed);
			Assert.Contains("[ads] banner shown", printed);
		}
	}
}
