// The start: builds the scene that the game's scripts expect (the camera, the five views, the game's object with
// its sounds and map images as blank placeholders) and runs the engine stand-in's loop on commands read from
// standard input, one a line, until quit or the end of input.
using System;
using System.Globalization;
using UnityEngine;

public static class Program {

	public static void Main(string[] args) {
		string screen = "750x1334";
		string data = "data";
		for (int i = 0; i + 1 < args.Length; i += 2) {
			if (args[i] == "--screen") {
				screen = args[i + 1];
			} else if (args[i] == "--data") {
				data = args[i + 1];
			}
		}
		string[] size = screen.Split('x');
		Build(int.Parse(size[0]), int.Parse(size[1]), data);
		string line;
		while ((line = Console.ReadLine()) != null && Execute(line)) {
		}
	}

	public static void Build(int width, int height, string data) {
		Host.Start(width, height, data);
		new GameObject("Main Camera").AddComponent<Camera>();
		foreach (string view in new[] { "GameView", "ResultView", "PauseView", "MapView", "MainView" }) {
			new GameObject(view);
		}
		GameObject game = new GameObject("Game");
		game.AddComponent<GoogleMobileAdsScript>();
		Host.Load<Game>(game, fields => {
			foreach (var field in typeof(Game).GetFields()) {
				if (field.FieldType == typeof(AudioClip)) {
					field.SetValue(fields, Resources.Load<AudioClip>("Sounds/" + field.Name));
				}
			}
			fields.mapAsset = new TextAsset[8];
			for (int i = 0; i < 8; i++) {
				fields.mapAsset[i] = Resources.Load<TextAsset>("Maps/map_" + (i + 1));
			}
		});
		Host.Frame();
	}

	// Runs one command; false on quit.
	public static bool Execute(string line) {
		string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words.Length > 0 ? words[0] : "") {
			case "":
				break;
			case "show":
				Console.Write(Host.Show());
				break;
			case "click":
				Host.Click(words[1]);
				break;
			case "press":
				Host.Press(Number(words[1]), Number(words[2]));
				break;
			case "drag":
				Host.Drag(Number(words[1]), Number(words[2]));
				break;
			case "release":
				Host.Release();
				break;
			case "wait":
				Host.Wait(Number(words[1]));
				break;
			case "pause":
				Host.Pause(true);
				break;
			case "resume":
				Host.Pause(false);
				break;
			case "quit":
				return false;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
		}
		return true;
	}

	static float Number(string word) => float.Parse(word, CultureInfo.InvariantCulture);
}
