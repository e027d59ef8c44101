// Stand-in for the Unity engine's camera, screen, time, input, application, saved settings, assets, audio
// and web requests, with only the members that the game's scripts and the start call.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.Json;
using System.Threading.Tasks;

namespace UnityEngine {

	// Orthographic, looking down z from its position.
	public class Camera : Behaviour {
		public float orthographicSize = 5;
		public Color backgroundColor;

		public static Camera main {
			get {
				foreach (GameObject go in Host.Active()) {
					Camera camera = go.GetComponent<Camera>();
					if (camera != null) {
						return camera;
					}
				}
				return null;
			}
		}

		float aspect => (float) Screen.width / Screen.height;

		public Vector3 ViewportToWorldPoint(Vector3 p) {
			return transform.position + new Vector3((p.x - 0.5f) * 2 * orthographicSize * aspect, (p.y - 0.5f) * 2 * orthographicSize, p.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p) {
			return ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z));
		}

		internal Vector3 WorldToScreenPoint(Vector3 p) {
			Vector3 d = p - transform.position;
			return new Vector3((d.x / (2 * orthographicSize * aspect) + 0.5f) * Screen.width, (d.y / (2 * orthographicSize) + 0.5f) * Screen.height, d.z);
		}
	}

	public static class Screen {
		public static int width { get; internal set; }
		public static int height { get; internal set; }
	}

	public static class Time {
		// The fixed step inside FixedUpdate, the frame's time elsewhere.
		public static float deltaTime { get; internal set; }
		public static float fixedDeltaTime { get; set; } = 0.02f;
	}

	public struct Touch {
		public Vector2 position;
	}

	// The left mouse button and the pointer, set by the start; a desktop has no touches.
	public static class Input {
		internal static bool held;
		internal static bool released;

		public static Vector3 mousePosition { get; internal set; }

		public static int touchCount => 0;

		public static Touch GetTouch(int index) {
			throw new ArgumentOutOfRangeException(nameof(index), "no touch");
		}

		public static bool GetMouseButton(int button) => button == 0 && held;

		public static bool GetMouseButtonUp(int button) => button == 0 && released;
	}

	public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer }

	public enum SystemLanguage {
		Arabic, Chinese, ChineseSimplified, ChineseTraditional, English, French, German, Indonesian, Italian,
		Japanese, Korean, Portuguese, Russian, Spanish, Thai, Turkish, Vietnamese, Unknown
	}

	public static class Application {
		public static int targetFrameRate { get; set; }

		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;

		public static string temporaryCachePath { get; internal set; }

		// The machine's language, from its culture.
		public static SystemLanguage systemLanguage {
			get {
				CultureInfo culture = CultureInfo.CurrentUICulture;
				if (culture.TwoLetterISOLanguageName == "zh") {
					return culture.Name.Contains("Hant") || culture.Name.EndsWith("TW") || culture.Name.EndsWith("HK") ? SystemLanguage.ChineseTraditional : SystemLanguage.ChineseSimplified;
				}
				string language = (culture.IsNeutralCulture ? culture : culture.Parent).EnglishName;
				return Enum.TryParse(language, out SystemLanguage found) ? found : SystemLanguage.Unknown;
			}
		}

		public static void OpenURL(string url) {
			Console.WriteLine("[open url] " + url);
		}
	}

	public static class Debug {
		public static void Log(object message) {
			Console.WriteLine("[log] " + message);
		}

		internal static void LogException(Exception exception) {
			Console.WriteLine("[exception] " + exception);
		}
	}

	// Kept in a file of the data folder, written on each change.
	public static class PlayerPrefs {
		static Dictionary<string, string> values = new Dictionary<string, string>();
		static string file;

		internal static void Load(string path) {
			file = path;
			values = File.Exists(path) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) : new Dictionary<string, string>();
		}

		public static int GetInt(string key, int defaultValue) {
			return values.TryGetValue(key, out string value) && int.TryParse(value, out int number) ? number : defaultValue;
		}

		public static string GetString(string key, string defaultValue) {
			return values.TryGetValue(key, out string value) ? value : defaultValue;
		}

		public static void SetInt(string key, int value) {
			SetString(key, value.ToString(CultureInfo.InvariantCulture));
		}

		public static void SetString(string key, string value) {
			values[key] = value;
			File.WriteAllText(file, JsonSerializer.Serialize(values));
		}
	}

	// The art and sounds are missing: each asset is a blank placeholder named after its path.
	public static class Resources {
		static readonly byte[] blankPng = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAAC0lEQVR42mNgAAIAAAUAAen63NgAAAAASUVORK5CYII=");
		internal static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();

		public static T Load<T>(string path) where T : Object, new() {
			string key = typeof(T).Name + ":" + path;
			if (!loaded.TryGetValue(key, out Object asset)) {
				if (typeof(T) == typeof(Sprite)) {
					asset = Sprite.Create(new Texture2D(2, 2), new Rect(0, 0, 2, 2), new Vector2(0.5f, 0.5f));
				} else if (typeof(T) == typeof(TextAsset)) {
					asset = new TextAsset { bytes = blankPng };
				} else {
					asset = new T();
				}
				asset.name = path;
				loaded[key] = asset;
			}
			return (T) asset;
		}
	}

	public class Font : Object {
	}

	public class AudioClip : Object {
	}

	public class TextAsset : Object {
		public byte[] bytes { get; internal set; }
	}

	public class Sprite : Object {
		public Rect rect { get; private set; }
		public Texture2D texture { get; private set; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) {
			return new Sprite { rect = rect, texture = texture };
		}
	}

	public enum TextureFormat { ARGB32 }

	public class Texture2D : Object {
		byte[] image = Array.Empty<byte>();

		public int width { get; private set; }
		public int height { get; private set; }

		public Texture2D(int width, int height) {
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) {
		}

		// Reads the size of a PNG or JPEG image; the pixels are not decoded.
		public bool LoadImage(byte[] data) {
			if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G') {
				width = BigEndian(data, 16, 4);
				height = BigEndian(data, 20, 4);
			} else if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8) {
				int i = 2;
				while (i + 9 < data.Length && data[i] == 0xFF) {
					byte marker = data[i + 1];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC) {
						height = BigEndian(data, i + 5, 2);
						width = BigEndian(data, i + 7, 2);
						break;
					}
					i += 2 + BigEndian(data, i + 2, 2);
				}
			} else {
				return false;
			}
			image = data;
			return true;
		}

		static int BigEndian(byte[] data, int start, int count) {
			int value = 0;
			for (int i = start; i < start + count; i++) {
				value = (value << 8) | data[i];
			}
			return value;
		}

		public byte[] EncodeToPNG() => image;

		public byte[] EncodeToJPG() => image;
	}

	// Prints what the player would hear.
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public bool playOnAwake = true;

		public bool isPlaying { get; private set; }

		public void Play() {
			isPlaying = true;
			Console.WriteLine("[audio] play " + clip?.name + (loop ? " (loop)" : ""));
		}

		public void Stop() {
			isPlaying = false;
			Console.WriteLine("[audio] stop " + clip?.name);
		}

		public void PlayOneShot(AudioClip oneShot, float volumeScale) {
			Console.WriteLine("[audio] " + oneShot?.name);
		}
	}

	// A GET through HttpClient, which follows the http_proxy setting; a failed fetch gives empty text.
	public class WWW {
		readonly Task<byte[]> fetch;

		public WWW(string url) {
			fetch = Get(url);
		}

		static async Task<byte[]> Get(string url) {
			using (HttpClient client = new HttpClient()) {
				return await client.GetByteArrayAsync(url);
			}
		}

		public bool isDone => fetch.IsCompleted;

		public string error => fetch.IsFaulted ? fetch.Exception.InnerException.Message : null;

		public byte[] bytes => fetch.IsCompletedSuccessfully ? fetch.Result : Array.Empty<byte>();

		public string text => Encoding.UTF8.GetString(bytes);

		public Texture2D texture {
			get {
				Texture2D loaded = new Texture2D(2, 2);
				loaded.LoadImage(bytes);
				return loaded;
			}
		}
	}
}
