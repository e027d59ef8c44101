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

	public static T Find<T>(string name) where T : Component => GameObject.Find(name).GetComponent<T>();

	public void Dispose() {
		Console.SetOut(console);
		Assert.DoesNotContain("[exception]", Output);
	}
}
