// Stand-in for UnityEngine.Application and PlayerPrefs: a desktop player; prefs kept in a file under persistentDataPath.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public enum RuntimePlatform { Android = 11, LinuxPlayer = 13 }
	public enum SystemLanguage { Chinese = 6, English = 10, ChineseSimplified = 40, ChineseTraditional = 41 }

	public static class Application
	{
		public static string productName = "雪球大作战";
		public static string identifier = "com.velmenex.snowball";
		/// <summary>
		/// Fixed to LinuxPlayer here whatever the host is; Unity reports the platform the player
		/// actually runs on.
		/// </summary>
		public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
		public static SystemLanguage systemLanguage = SystemLanguage.ChineseSimplified;
		public static int targetFrameRate = -1;
		static string dataPath;
		/// <summary>From GAME_DATA_PATH, else a folder under the user's local application data; settable (tests use a temp folder).</summary>
		public static string persistentDataPath
		{
			get
			{
				if (dataPath == null)
				{
					dataPath = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
					if (string.IsNullOrEmpty(dataPath))
						dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "SnowballGame");
					Directory.CreateDirectory(dataPath);
				}
				return dataPath;
			}
			// Settable here, unlike Unity's read-only property; the setter also creates the folder
			// and drops the cached prefs so they are read again from the new place.
			set { dataPath = value; Directory.CreateDirectory(value); PlayerPrefs.Reload(); }
		}
		/// <summary>
		/// Only logs the URL here; Unity opens it.
		/// </summary>
		public static void OpenURL(string url) => Debug.Log("[open url] " + url);
	}

	/// <summary>Java classes exist only in an Android player: here, as on any other platform, they cannot be used.</summary>
	public sealed class AndroidJavaClass : IDisposable
	{
		public AndroidJavaClass(string className) => throw new PlatformNotSupportedException("AndroidJavaClass " + className + ": not an Android player");
		public void CallStatic(string methodName, params object[] args) { }
		public T CallStatic<T>(string methodName, params object[] args) => default;
		public void Dispose() { }
	}

	/// <summary>Saved to PlayerPrefs.json under persistentDataPath on every change.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, JsonElement> values;
		static string FilePath => Path.Combine(Application.persistentDataPath, "PlayerPrefs.json");
		static Dictionary<string, JsonElement> Values => values ??= File.Exists(FilePath)
			? JsonSerializer.Deserialize<Dictionary<string, JsonElement>>(File.ReadAllText(FilePath)) : new Dictionary<string, JsonElement>();
		internal static void Reload() => values = null;
		/// <summary>
		/// Every change is written to the file at once here; Unity writes PlayerPrefs to disk on
		/// Save or when the application quits.
		/// </summary>
		static void Set(string key, object value) { Values[key] = JsonSerializer.SerializeToElement(value); Save(); }
		public static void Save() => File.WriteAllText(FilePath, JsonSerializer.Serialize(Values, new JsonSerializerOptions { WriteIndented = true, Encoder = System.Text.Encodings.Web.JavaScriptEncoder.UnsafeRelaxedJsonEscaping }));

		public static bool HasKey(string key) => Values.ContainsKey(key);
		public static void DeleteKey(string key) { Values.Remove(key); Save(); }
		public static void DeleteAll() { Values.Clear(); Save(); }
		public static void SetInt(string key, int value) => Set(key, value);
		public static void SetFloat(string key, float value) => Set(key, value);
		public static void SetString(string key, string value) => Set(key, value);
		public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number && v.TryGetInt32(out int i) ? i : defaultValue;
		public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.Number ? v.GetSingle() : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) && v.ValueKind == JsonValueKind.String ? v.GetString() : defaultValue;
	}
}
