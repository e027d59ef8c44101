// Stand-in for the cross-promotion server: answers the game's banner request with "imageURL|link" for the title,
// platform and language asked, and serves a blank placeholder image at that image address. It listens on
// 127.0.0.1 and is reached as the game's HTTP proxy, so the addresses in the game stay as they are.
using System;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

public static class PromoServer {
	static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR42mNgAAIAAAUAAen63NgAAAAASUVORK5CYII=");

	// --port PORT, 8080 if not given.
	public static void Main(string[] args) {
		WebApplication server = Start(args.Length == 2 && args[0] == "--port" ? int.Parse(args[1]) : 8080);
		Console.WriteLine("[promo server] listening on " + string.Join(", ", server.Urls));
		server.WaitForShutdown();
	}

	// Port 0 takes a free one; the server's Urls tell which.
	public static WebApplication Start(int port) {
		WebApplicationBuilder builder = WebApplication.CreateSlimBuilder();
		builder.Logging.ClearProviders();
		WebApplication server = builder.Build();
		server.Urls.Add("http://127.0.0.1:" + port);
		server.MapGet("/cross/", (string title, string platform, string lang, HttpRequest request) => {
			Console.WriteLine("[promo server] banner info for " + title + " on " + platform + " in " + lang);
			string site = "http://" + request.Host + "/cross/";
			return site + "banner_" + title + "_" + platform + "_" + lang + ".png|" + site + "link?title=" + title + "&platform=" + platform;
		});
		server.MapGet("/cross/{image}.png", (string image) => {
			Console.WriteLine("[promo server] image " + image + ".png");
			return Results.Bytes(blankPng, "image/png");
		});
		server.Start();
		return server;
	}
}
