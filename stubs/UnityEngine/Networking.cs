// Stand-in for UnityEngine.Networking.UnityWebRequest and UnityEngine.WWW: GET over HttpClient for http on the loopback
// host and file:// URLs; any other host fails (the game runs offline).
using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using UnityEngine.Networking;

namespace UnityEngine.Networking
{
	public class DownloadHandler
	{
		public byte[] data { get; internal set; }
	}

	public class UnityWebRequestAsyncOperation : AsyncOperation { }

	public class UnityWebRequest : IDisposable
	{
		/// <summary>
		/// Each request gives up after 10 s here; a UnityWebRequest has no timeout unless one is
		/// set.
		/// </summary>
		static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(10) };
		readonly string url;
		UnityWebRequestAsyncOperation operation;
		UnityWebRequest(string url) { this.url = url; }

		public static UnityWebRequest Get(string url) => new UnityWebRequest(url);
		public DownloadHandler downloadHandler { get; } = new DownloadHandler();
		public string error { get; private set; }
		public bool isDone => operation != null && operation.isDone;
		public void Dispose() { }   // nothing native to release here

		public UnityWebRequestAsyncOperation SendWebRequest()
		{
			operation = new UnityWebRequestAsyncOperation();
			// The result is stored on a thread-pool thread as soon as the fetch ends, not on the
			// main thread at a frame boundary as in Unity.
			Fetch(url).ContinueWith(t => { (downloadHandler.data, error) = t.Result; operation.isDone = true; });
			return operation;
		}

		internal static async Task<(byte[], string)> Fetch(string url)
		{
			try
			{
				var uri = new Uri(url);
				if (uri.IsFile) return (await File.ReadAllBytesAsync(uri.LocalPath), null);
				if ((uri.Scheme != "http" && uri.Scheme != "https") || !uri.IsLoopback) return (null, "Cannot resolve destination host");
				using var response = await client.GetAsync(uri);
				var bytes = await response.Content.ReadAsByteArrayAsync();
				return response.IsSuccessStatusCode ? (bytes, null) : (bytes, "HTTP/1.1 " + (int)response.StatusCode + " " + response.ReasonPhrase);
			}
			catch (Exception e) { return (null, e.Message); }
		}
	}
}

namespace UnityEngine
{
	public class WWW : CustomYieldInstruction
	{
		readonly Task<(byte[] data, string error)> task;
		public WWW(string url) { task = UnityWebRequest.Fetch(url); }
		public bool isDone => task.IsCompleted;
		public override bool keepWaiting => !isDone;
		public string error => isDone ? task.Result.error : null;
		public string text => isDone && task.Result.data != null ? System.Text.Encoding.UTF8.GetString(task.Result.data) : "";
	}
}
