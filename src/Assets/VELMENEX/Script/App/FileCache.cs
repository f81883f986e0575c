/*
 * Caches downloaded URL content as files under persistentDataPath/FileCache, with a JSON index
 * that maps each URL to a GUID file name in the files folder. Get looks the URL up in the index
 * and returns the stored path if that file exists; otherwise it downloads with
 * UnityWebRequestHelper, writes the bytes and updates the index. The byte[], Texture2D and Sprite
 * overloads each chain onto the path overload. The index is reread from disk on every access, and
 * every write also deletes files not named in it.
 */
using UnityEngine;
using System.IO;
using System.Collections.Generic;
using Newtonsoft.Json;

public class FileCache : MonoBehaviour
{
	static string fileCacheRoot
	{
		get
		{
			var dir = new DirectoryInfo(Application.persistentDataPath + "/FileCache");
			if (!dir.Exists)
			{
				dir.Create();
			}
			return dir.FullName;
		}
	}

	static FileInfo fileDir
	{
		get
		{
			return new FileInfo(fileCacheRoot + "/fileDir");
		}
	}

	static string filesRoot
	{
		get
		{
			var dir = new DirectoryInfo(fileCacheRoot + "/files");
			if (!dir.Exists)
			{
				dir.Create();
			}
			return dir.FullName;
		}
	}

	/// <summary>
	/// Deserializes the index on each read, so changes to the returned dictionary persist only when
	/// it is assigned back; a missing file or JSON null yields an empty dictionary.
	/// </summary>
	static Dictionary<string, string> fileDic
	{
		get
		{
			Dictionary<string, string> dic = null;
			if (fileDir.Exists)
			{
				using (var sr = fileDir.OpenText())
				{
					dic = JsonConvert.DeserializeObject<Dictionary<string, string>>(sr.ReadToEnd());
				}
			}
			if (dic == null)
			{
				dic = new Dictionary<string, string>();
			}
			return dic;
		}
		// Writes the index, then deletes every file in the files folder whose name is not an index
		// value, so unindexed files are removed on the next write.
		set
		{
			using (var sr = fileDir.CreateText())
			{
				sr.Write(JsonConvert.SerializeObject(value));
			}
			var dir = new DirectoryInfo(filesRoot);
			var fileNames = new List<string>();
			foreach (var file in dir.GetFiles())
			{
				fileNames.Add(file.Name);
			}
			foreach (var kv in value)
			{
				fileNames.Remove(kv.Value);
			}
			foreach (var fileName in fileNames)
			{
				File.Delete(filesRoot + "/" + fileName);
			}
		}
	}

	static string Set(string key, byte[] bytes)
	{
		var fileName = System.Guid.NewGuid().ToString();
		var path = filesRoot + "/" + fileName;
		File.WriteAllBytes(path, bytes);
		// An empty download is still written and its path returned, but it is not indexed, so the
		// next index write deletes it and the same URL is fetched again.
		if (bytes.Length > 0)
		{
			var dic = fileDic;
			dic[key] = fileName;
			fileDic = dic;
		}
		return path;
	}

	public static void Get(string url, System.Action<string> action)
	{
		var dic = fileDic;
		// For an unindexed URL the path stays the folder itself, and File.Exists returns false for
		// a directory, which forces the download branch.
		var path = filesRoot + "/";
		if (!string.IsNullOrEmpty(url) && dic.ContainsKey(url))
		{
			path += dic[url];
		}
		if (File.Exists(path))
		{
			if (action != null) action(path);
		}
		else
		{
			UnityWebRequestHelper.Get(url, (res) =>
			{
				if (action != null) action(Set(url, res.downloadHandler.data));
			});
		}
	}

	public static void Get(string url, System.Action<byte[]> action)
	{
		Get(url, (path) =>
		{
			if (action != null) action(File.ReadAllBytes(path));
		});
	}

	public static void Get(string url, System.Action<Texture2D> action)
	{
		Get(url, (bytes) =>
		{
			if (action != null)
			{
				// LoadImage resizes this placeholder texture to the decoded image's dimensions.
				var texture = new Texture2D(0, 0);
				texture.LoadImage(bytes);
				action(texture);
			}
		});
	}

	public static void Get(string url, System.Action<Sprite> action)
	{
		Get(url, (texture) =>
		{
			// A Vector2.zero pivot puts the sprite's origin at its bottom-left corner.
			if (action != null) action(Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), Vector2.zero));
		});
	}
}
