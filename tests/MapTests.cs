/*
 * Drives the level map of eggs. It has eight themes of 27 stages, paged with next and previous
 * buttons. Egg pictures and stars come from the saved progress, and locked eggs start no stage.
 * Clouds drift and are replaced after they leave. Each test opens the map from the title with
 * startButton and reads the printed picture, where each line gives a name, a screen position, and
 * a sprite or text.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MapTests {

	[Fact]
	public void MapShowsTheThemesEggsPagesThroughThemesAndGoesBack() {
		using (Run run = new Run()) {
			string printed = run.Do("click startButton");
			// On the default 750 by 1334 screen the map requests an interstitial but prints no
			// banner line, unlike the 640 by 960 run in the ads tests.
			Assert.Contains("[ads] interstitial requested", printed);
			Assert.DoesNotContain("[ads] banner", printed);
			string picture = run.Show();
			// The first theme's labels run from 1 to 27, so eggLabel:0 reads "1" and eggLabel:26
			// reads "27".
			for (int i = 0; i < 27; i++) {
				Assert.EndsWith("\"" + (i + 1) + "\"", Run.Line(picture, "eggLabel:" + i));
			}
			// With nothing saved, stage 1 is current and shows stage_egg4, while locked stage 27
			// shows stage_egg1.
			Assert.EndsWith("Images/Map/stage_egg4", Run.Line(picture, "eggButton:0"));
			Assert.EndsWith("Images/Map/stage_egg1", Run.Line(picture, "eggButton:26"));
			Assert.EndsWith("\"0\"", Run.Line(picture, "starLabel"));
			Assert.NotNull(Run.Line(picture, "backButton"));
			Assert.NotNull(Run.Line(picture, "nextButton"));
			Assert.Null(Run.Line(picture, "prevButton"));

			// The sprite and texture are kept before paging. Afterwards the == null check holds
			// only if Unity's object equality reports them destroyed, so leaving a theme frees its
			// map picture.
			Sprite map = Run.Find<Image>("Map").sprite;
			Texture2D mapTexture = map.texture;
			run.Do("click nextButton");
			Assert.True(map == null && mapTexture == null);
			picture = run.Show();
			Assert.EndsWith("\"28\"", Run.Line(picture, "eggLabel:0"));
			Assert.NotNull(Run.Line(picture, "prevButton"));
			// Six more clicks reach theme 8, whose first egg is 7 * 27 + 1 = 190, and no
			// nextButton is shown past it.
			for (int theme = 3; theme <= 8; theme++) {
				run.Do("click nextButton");
			}
			picture = run.Show();
			Assert.EndsWith("\"190\"", Run.Line(picture, "eggLabel:0"));
			Assert.Null(Run.Line(picture, "nextButton"));
			// Seven previous clicks go from theme 8 back to theme 1.
			for (int theme = 7; theme >= 1; theme--) {
				run.Do("click prevButton");
			}
			picture = run.Show();
			Assert.EndsWith("\"1\"", Run.Line(picture, "eggLabel:0"));
			Assert.Null(Run.Line(picture, "prevButton"));

			run.Do("click backButton");
			picture = run.Show();
			Assert.NotNull(Run.Line(picture, "Intro"));
			Assert.Null(Run.Line(picture, "eggButton:0"));
		}
	}

	[Fact]
	public void EggsShowTheSavedProgressAndStarsAndOnlyUnlockedOnesPlay() {
		// Stage 4 is current. Stages 1 and 2 have 3 and 2 saved stars, and stage 3 has none.
		string data = Run.Saved(("stageID", 4), ("stageStar:1", 3), ("stageStar:2", 2));
		using (Run run = new Run(data)) {
			run.Do("click startButton");
			string picture = run.Show();
			// Egg 2 (stage 3, passed) shows stage_egg2, egg 3 (current stage 4) shows stage_egg4,
			// and egg 4 is locked.
			Assert.EndsWith("Images/Map/stage_egg2", Run.Line(picture, "eggButton:2"));
			Assert.EndsWith("Images/Map/stage_egg4", Run.Line(picture, "eggButton:3"));
			Assert.EndsWith("Images/Map/stage_egg1", Run.Line(picture, "eggButton:4"));
			Assert.NotNull(Run.Line(picture, "eggStar3:0"));
			Assert.NotNull(Run.Line(picture, "eggStar2:1"));
			Assert.Null(Run.Line(picture, "eggStar3:1"));
			// Stage 3 has no saved stars yet shows one, so the star label reads 3 + 2 + 1 = 6.
			Assert.NotNull(Run.Line(picture, "eggStar1:2"));
			Assert.Null(Run.Line(picture, "eggStar2:2"));
			Assert.Null(Run.Line(picture, "eggStar1:3"));
			Assert.EndsWith("\"6\"", Run.Line(picture, "starLabel"));

			// Tapping locked egg 4 plays no start sound and leaves the map up, while the current
			// egg 3 starts stage 4.
			Assert.DoesNotContain("stageStartSound", run.Do("click eggButton:4"));
			picture = run.Show();
			Assert.NotNull(Run.Line(picture, "eggButton:4"));
			Assert.Null(Run.Line(picture, "stageLabel"));
			run.Do("click eggButton:3");
			Assert.EndsWith("\"4\"", Run.Line(run.Show(), "stageLabel"));
		}
		// Stage 30 lies in theme 2, which holds stages 28 to 54, so the map opens there.
		using (Run run = new Run(Run.Saved(("stageID", 30)))) {
			run.Do("click startButton");
			Assert.EndsWith("\"28\"", Run.Line(run.Show(), "eggLabel:0"));
		}
	}

	[Fact]
	public void CloudsDriftAndThoseThatLeaveAreReplaced() {
		using (Run run = new Run()) {
			run.Do("click startButton");
			int[] before = Clouds(run);
			run.Do("wait 0.5");
			int[] after = Clouds(run);
			Assert.Equal(3, after.Length);
			for (int i = 0; i < 3; i++) {
				// Each of the three clouds moves right by 14 to 51 screen pixels in half a second.
				Assert.InRange(after[i] - before[i], 14, 51);
			}
			// Find picks one cloud and pushes it far right, so it leaves within 0.2 s. The count
			// stays three, and the cloud listed last sits left of the screen, between -225 and
			// -204.
			GameObject.Find("Cloud").transform.position = new Vector3(599.9f, 0, 0);
			run.Do("wait 0.2");
			after = Clouds(run);
			Assert.Equal(3, after.Length);
			Assert.InRange(after[2], -225, -204);
		}
	}

	// The clouds' screen x.
	static int[] Clouds(Run run) {
		// A line such as "Cloud (120, 300) ..." splits on '(' and ',' into "Cloud ", "120" and the
		// rest, so index 1 holds the x.
		return run.Show().Split('\n').Where(line => line.StartsWith("Cloud (")).Select(line => int.Parse(line.Split('(', ',')[1])).ToArray();
	}
}
