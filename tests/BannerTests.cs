/*
 * Runs the game against a local promo server and checks the cross-promotion banner. A data
 * folder's first run shows none. Later runs fetch the picture, cache it and show a banner that
 * opens a link or closes. On resume the game fetches only if the saved banner time is more than
 * four hours old. xUnit builds a new instance for each test, so each test starts and stops its own
 * server. The proxy it sets is process-wide, and the assembly runs tests one at a time.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Microsoft.AspNetCore.Builder;
using Xunit;

public class BannerTests : IDisposable {
	/// <summary>
	/// The address comes from server.Urls, so no fixed port is assumed.
	/// </summary>
	readonly WebApplication server = PromoServer.Start(0);

	// The game reaches the server stand-in as its HTTP proxy.
	public BannerTests() {
		HttpClient.DefaultProxy = new WebProxy(server.Urls.First());
	}

	public void Dispose() {
		server.StopAsync().Wait();
	}

	// Runs frames until the banner shows, for at most five seconds.
	static string WaitForBanner(Run run) {
		// The loop takes a fresh picture on each pass. The picture after the loop is returned even
		// on timeout, so the caller's assert fails on a picture with no Banner line.
		for (int i = 0; i < 50 && Run.Line(run.Show(), "Banner") == null; i++) {
			run.Do("wait 0.1");
		}
		return run.Show();
	}

	[Fact]
	public void BannerShowsFromTheSecondRunIsCachedAndOpensItsLink() {
		string data;
		using (Run run = new Run()) {
			data = run.Data;
			// The first run of a fresh folder must reach no server at all, so no promo server line
			// is printed.
			run.Do("wait 0.5");
			Assert.DoesNotContain("[promo server]", run.Output);
			Assert.Null(Run.Line(run.Show(), "Banner"));
		}
		using (Run run = new Run(data)) {
			string picture = WaitForBanner(run);
			Assert.NotNull(Run.Line(picture, "BlackScreen"));
			Assert.NotNull(Run.Line(picture, "BannerClose"));
			Assert.Contains("[promo server] image banner_bubblespinner_android_", run.Output);
			// The downloaded picture is written under the data folder's cache, as a single file
			// for this title.
			Assert.Single(Directory.GetFiles(Path.Combine(data, "cache"), "banner_bubblespinner_*.png"));
			// Clicking the banner opens its link, and the next picture shows both the banner and
			// the black screen behind it removed.
			Assert.Matches("\\[open url\\] http://cross\\.zensavik\\.example/cross/link\\?title=bubblespinner", run.Do("click Banner"));
			picture = run.Show();
			Assert.Null(Run.Line(picture, "Banner"));
			Assert.Null(Run.Line(picture, "BlackScreen"));
		}
		// The third run asks only for banner info and reuses the cached file, so no image request
		// appears.
		using (Run run = new Run(data)) {
			Assert.NotNull(Run.Line(WaitForBanner(run), "Banner"));
			Assert.Contains("[promo server] banner info", run.Output);
			Assert.DoesNotContain("[promo server] image", run.Output);
			// Closing the banner, rather than clicking it, hides it without opening a URL.
			Assert.DoesNotContain("[open url]", run.Do("click BannerClose"));
			Assert.Null(Run.Line(run.Show(), "Banner"));
		}
	}

	[Fact]
	public void ComingBackFromTheBackgroundFetchesAgainOnlyAfterFourHours() {
		using (Run run = new Run()) {
			run.Do("pause", "resume", "wait 0.5");
			Assert.DoesNotContain("[promo server]", run.Output);
			// A saved banner time 3.9 hours back stops the next resume from fetching. The later
			// value, 4.1 hours back, crosses the four-hour mark.
			SecurityPlayerPrefs.SetString("banner", DateTime.UtcNow.AddHours(-3.9).ToString());
			run.Do("pause", "resume", "wait 0.5");
			Assert.DoesNotContain("[promo server]", run.Output);
			SecurityPlayerPrefs.SetString("banner", DateTime.UtcNow.AddHours(-4.1).ToString());
			run.Do("pause", "resume");
			Assert.NotNull(Run.Line(WaitForBanner(run), "Banner"));
			// Exactly one info request over the whole output shows that the two earlier resumes
			// fetched nothing.
			Assert.Single(Regex.Matches(run.Output, "\\[promo server\\] banner info"));
		}
	}
}
