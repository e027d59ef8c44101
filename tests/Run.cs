using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// A run of the start with the output captured: the scene built as the program builds it, driven by its commands.
public sealed class Run : IDisposable {
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;

	public string Data { get; }

	public Run(string data = null, int width = 750, int height = 1334) {
		Data = data ?? NewData();
		Console.SetOut(output);
		UnityEngine.Random.InitState(7);
		Program.Build(width, height, Data);
	}

	public static string NewData() => Directory.CreateTempSubdirectory("game-test").FullName;

	// A data folder with these settings saved, through the game's own saved settings.
	public static string Saved(params (string key, int value)[] settings) {
		string data = NewData();
		Host.Start(750, 1334, data);
		foreach (var (key, value) in settings) {
			SecurityPlayerPrefs.SetInt(key, value);
		}
		return data;
	}

	public string Output => output.ToString();

	// Runs the commands and gives what they printed.
	public string Do(params string[] commands) {
		int mark = output.GetStringBuilder().Length;
		foreach (string command in commands) {
			Program.Execute(command);
		}
		return output.ToString().Substring(mark);
	}

	public string Show() => Do("show");

	public static string Line(string picture, string name) => picture.Split('\n').FirstOrDefault(line => line.StartsWith(name + " ("));

	// The wheel's bubble at column i, row j; the cage's is at 0, 0.
	public static Bubble Cell(int i, int j) => Find<Bubble>("Bubble:" + i + ":" + j);

	// Stops the wheel at angle 0, so that a shot straight up meets the bubbles below the cage.
	public static void StopWheel() {
		Wheel wheel = Find<Wheel>("wheelPanel");
		wheel.angle = 0;
		wheel.angularVelocity = 0;
	}

	// Recolours the wheel's bubbles, the cage's cell aside.
	public static void Paint(Func<int, int, int> colour) {
		for (int i = -10; i <= 10; i++) {
			for (int j = -10; j <= 10; j++) {
				if ((i != 0 || j != 0) && Cell(i, j).color > 0) {
					Cell(i, j).color = colour(i, j);
				}
			}
		}
	}

	public static int CageColour => Find<Bubble>("cageObject").color;

	// Shoots the next ready bubble, in that colour, straight up and lets it land.
	public string ShootUp(int colour) {
		Find<Bubble>("BubbleReady:0").color = colour;
		return Do("press 375 667", "release", "wait 0.4");
	}

	// Clears the stage: every bubble in the cage's colour but those kept, and a shot of that colour; gives what the run printed.
	public string Clear(Func<int, int, bool> kept) {
		StopWheel();
		int cage = CageColour;
		Paint((i, j) => kept(i, j) ? cage % 3 + 1 : cage);
		return ShootUp(cage) + Do("wait 2.5");
	}

	// Fails the stage: a row of extra bubbles and a shot that bursts nothing.
	public string Fail() {
		StopWheel();
		Paint((i, j) => 1);
		for (int i = -10; i <= 10; i++) {
			Cell(i, 10).color = 1;
		}
		return ShootUp(2);
	}

	public static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

	public void Dispose() {
		Console.SetOut(console);
		Assert.DoesNotContain("[exception]", Output);
	}
}
