// Stand-in for UnityEngine.Resources, TextAsset and ScriptableObject: assets from the Assets/Resources folder copied
// beside the program (text files as TextAsset, images as Sprite/Texture2D, .json as a ScriptableObject's fields)
// and the in-memory assets given to Engine.AddResource.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		public TextAsset(string text) { this.text = text; }
		public string text { get; }
	}

	public class ScriptableObject : Object
	{
		/// <summary>
		/// Only the constructor runs, while Unity's CreateInstance also calls the new object's
		/// Awake and OnEnable.
		/// </summary>
		public static T CreateInstance<T>() where T : ScriptableObject => (T)Activator.CreateInstance(typeof(T), true);
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> added = new Dictionary<string, Object>();
		static readonly Dictionary<(string, Type), Object> cache = new Dictionary<(string, Type), Object>();
		static readonly string root = Path.Combine(AppContext.BaseDirectory, "Assets", "Resources");
		static readonly string[] textExt = { ".txt", ".json", ".bytes", ".csv", ".xml" }, imageExt = { ".png", ".jpg", ".jpeg" };

		internal static void Reset() { added.Clear(); cache.Clear(); }

		public static Object Load(string path) => Load(path, typeof(Object));
		public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;
		public static Object Load(string path, Type type)
		{
			if (added.TryGetValue(path, out var asset) && type.IsInstanceOfType(asset)) return asset;
			var dir = Path.GetDirectoryName(Path.Combine(root, path));
			if (!Directory.Exists(dir)) return null;
			return Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(f => f)
				.Select(f => FromFile(f, type)).FirstOrDefault(o => o != null);
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			var prefix = path.TrimEnd('/') + "/";
			var result = added.Where(p => p.Key.StartsWith(prefix) && !p.Key.Substring(prefix.Length).Contains('/')).Select(p => p.Value).OfType<T>().ToList();
			var dir = Path.Combine(root, path);
			if (Directory.Exists(dir))
				result.AddRange(Directory.GetFiles(dir).OrderBy(f => f).Select(f => FromFile(f, typeof(T))).OfType<T>());
			return result.ToArray();
		}

		static Object FromFile(string file, Type type)
		{
			var ext = Path.GetExtension(file).ToLowerInvariant();
			if (!textExt.Contains(ext) && !imageExt.Contains(ext)) return null;
			if (cache.TryGetValue((file, type), out var done)) return done;
			Object asset = null;
			if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract && ext == ".json")
				asset = FromJson(File.ReadAllText(file), type);
			else if (textExt.Contains(ext) && type.IsAssignableFrom(typeof(TextAsset)))
				asset = new TextAsset(File.ReadAllText(file));
			else if (imageExt.Contains(ext) && (type.IsAssignableFrom(typeof(Sprite)) || type == typeof(Texture2D)))
			{
				var texture = new Texture2D(0, 0) { name = Path.GetFileNameWithoutExtension(file) };
				texture.LoadImage(File.ReadAllBytes(file));
				asset = type == typeof(Texture2D) ? texture : Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
			}
			if (asset == null) return null;
			asset.name = Path.GetFileNameWithoutExtension(file);
			return cache[(file, type)] = asset;
		}

		static readonly JsonSerializerOptions json = new JsonSerializerOptions { IncludeFields = true, Converters = { new JsonStringEnumConverter() } };

		/// <summary>A ScriptableObject with its public and [SerializeField] fields read from a JSON object, as JsonUtility does.</summary>
		static Object FromJson(string text, Type type)
		{
			var obj = (Object)Activator.CreateInstance(type, true);
			using var doc = JsonDocument.Parse(text);
			for (var t = type; t != null && t != typeof(ScriptableObject); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && doc.RootElement.TryGetProperty(f.Name, out var v))
						f.SetValue(obj, v.Deserialize(f.FieldType, json));
			return obj;
		}
	}
}
