// Stand-in for the engine's platform services: input set by the host, time, the screen, the
// device, player preferences kept in a file, resources read from the output folder, web requests
// (done at once, in the constructor), level loading and the log.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using Newtonsoft.Json;
using StbImageSharp;

namespace UnityEngine
{
	public enum KeyCode { None, Return, Escape, Space, UpArrow, DownArrow, RightArrow, LeftArrow }
	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), heldBefore = new HashSet<KeyCode>(), hostKeys = new HashSet<KeyCode>();
		static Vector2? hostTouch, touchBefore;
		static Touch[] touchList = new Touch[0];
		public static bool multiTouchEnabled;

		/// <summary>Host: holds a key down from the next frame on, or lets it go.</summary>
		public static void SetKey(KeyCode key, bool down) { if (down) hostKeys.Add(key); else hostKeys.Remove(key); }
		/// <summary>Host: one finger on the screen at this pixel from the next frame on, or (null) lifted.</summary>
		public static void SetTouch(Vector2? screenPosition) { hostTouch = screenPosition; }

		internal static void Clear() { held.Clear(); heldBefore.Clear(); hostKeys.Clear(); hostTouch = touchBefore = null; touchList = new Touch[0]; }

		internal static void NextFrame()
		{
			heldBefore.Clear(); heldBefore.UnionWith(held);
			held.Clear(); held.UnionWith(hostKeys);
			if (hostTouch.HasValue)
				touchList = new[] { new Touch { position = hostTouch.Value, phase = !touchBefore.HasValue ? TouchPhase.Began : touchBefore.Value == hostTouch.Value ? TouchPhase.Stationary : TouchPhase.Moved } };
			else if (touchBefore.HasValue)
				touchList = new[] { new Touch { position = touchBefore.Value, phase = TouchPhase.Ended } };
			else
				touchList = new Touch[0];
			touchBefore = hostTouch;
		}

		public static bool GetKey(KeyCode key) { return held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return held.Contains(key) && !heldBefore.Contains(key); }
		public static int touchCount { get { return touchList.Length; } }
		public static Touch GetTouch(int index) { return touchList[index]; }
		/// <summary>The first finger stands for the mouse, as on a device.</summary>
		public static Vector3 mousePosition { get { return touchList.Length > 0 ? touchList[0].position : Vector2.zero; } }
		public static bool GetMouseButton(int button) { return button == 0 && touchList.Length > 0 && touchList[0].phase != TouchPhase.Ended; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && touchList.Length > 0 && touchList[0].phase == TouchPhase.Ended; }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		public static float deltaTime { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	public static class Screen
	{
		/// <summary>
		/// These stay at 800 by 480 unless the host writes the fields, whereas Unity's are
		/// read-only and report the real screen size.
		/// </summary>
		public static int width = 800;
		public static int height = 480;
	}

	public static class SystemInfo
	{
		public static string deviceUniqueIdentifier { get { return "standin-" + Environment.MachineName.ToLowerInvariant(); } }
		public static string deviceModel { get { return "Stand-in device"; } }
		public static string deviceName { get { return Environment.MachineName; } }
	}

	public static class Application
	{
		static string dataFolder = Path.Combine(AppContext.BaseDirectory, "persistent");
		public static string loadedLevelName { get; internal set; }
		public static bool isPlaying { get { return true; } }
		public static bool isEditor { get { return false; } }
		public static string dataPath { get { return AppContext.BaseDirectory; } }
		/// <summary>The host may point it elsewhere (tests use a folder of their own).</summary>
		public static string persistentDataPath
		{
			get { Directory.CreateDirectory(dataFolder); return dataFolder; }
			set { dataFolder = value; PlayerPrefs.Reload(); }
		}
		public static void LoadLevel(string name) { Engine.RequestLevel(name); }
		public static void Quit() { Debug.Log("[application] quit"); Engine.quitRequested = true; }
		public static string lastOpenedURL { get; private set; }
		/// <summary>
		/// The address is only recorded and logged and nothing is opened, unlike Unity, which hands
		/// it to the system browser.
		/// </summary>
		public static void OpenURL(string url) { lastOpenedURL = url; Debug.Log("[application] open " + url); }
	}

	public static class PlayerPrefs
	{
		static Dictionary<string, object> values;
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "playerprefs.json"); } }

		internal static void Reload() { values = null; }
		static Dictionary<string, object> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(FilePath) ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(FilePath)) : new Dictionary<string, object>();
				return values;
			}
		}
		/// <summary>
		/// Every set writes the whole file at once, whereas Unity keeps changes in memory until
		/// Save or quit.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }
		static T Get<T>(string key, T defaultValue)
		{
			object v;
			if (!Values.TryGetValue(key, out v)) return defaultValue;
			if (typeof(T) == typeof(string)) return v is string ? (T)v : defaultValue;
			return v is string ? defaultValue : (T)Convert.ChangeType(v, typeof(T));
		}

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Get(key, defaultValue); }
		public static void SetString(string key, string value) { Set(key, value); }
		public static void Save() { File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values)); }
	}

	public static class Resources
	{
		/// <summary>Text files under the output's Resources folder, by path without extension.</summary>
		public static Object Load(string path)
		{
			string folder = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
			if (!Directory.Exists(folder)) return null;
			foreach (string file in Directory.GetFiles(folder, Path.GetFileName(path) + ".*"))
				return new TextAsset(File.ReadAllText(file));
			return null;
		}
	}

	public sealed class WWW
	{
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		public bool isDone { get; private set; }
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public string text { get { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); } }

		public WWW(string url)
		{
			try
			{
				if (url.StartsWith("file://")) bytes = File.ReadAllBytes(new Uri(url).LocalPath);
				else
				{
					HttpResponseMessage response = client.GetAsync(url).GetAwaiter().GetResult();
					bytes = response.Content.ReadAsByteArrayAsync().GetAwaiter().GetResult();
					if (!response.IsSuccessStatusCode) error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			}
			catch (Exception e) { error = e.InnerException != null ? e.InnerException.Message : e.Message; }
			isDone = true;
		}

		/// <summary>A PNG or JPEG decoded to its size, null where the bytes are no such image.</summary>
		public Texture2D texture
		{
			get
			{
				try
				{
					ImageInfo? info = ImageInfo.FromStream(new MemoryStream(bytes));
					// Bytes that are no image give null here, unlike Unity, which returns a small
					// question-mark texture. Only the size is passed on, not the pixels.
					if (info == null) return null;
					ImageResult image = ImageResult.FromMemory(bytes);
					return new Texture2D(image.Width, image.Height);
				}
				catch (Exception) { return null; }
			}
		}

		public static string EscapeURL(string s) { return Uri.EscapeDataString(s ?? ""); }
	}

	public static class Debug
	{
		/// <summary>Host: where the log goes (stdout by default); history keeps every line for tests.</summary>
		public static Action<string> output = Console.WriteLine;
		public static readonly List<string> history = new List<string>();

		public static void Log(object message) { Write(Convert.ToString(message)); }
		public static void LogWarning(object message) { Write("Warning: " + message); }
		public static void LogError(object message)
		{
			Engine.errors.Add(Convert.ToString(message));
			Write("Error: " + message);
		}
		static void Write(string line)
		{
			history.Add(line);
			if (output != null) output(line);
		}
	}
}
