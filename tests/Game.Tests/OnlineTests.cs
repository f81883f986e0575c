/*
 * Two tests run the game through Play.Start and check its network-facing helpers. The first serves
 * a small PNG from a local HttpListener and fetches it through FileCache. It counts the server's
 * requests to show that later fetches, as a path, bytes, texture or sprite, come from the copy
 * under the persistent data path, and that a 404 calls nothing back. The fetch runs on a real
 * socket, so Await steps the engine until a callback has set its value. The second feeds
 * TJCfg.onlineParam texts into a class whose field defaults must survive any text that does not
 * parse.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using Xunit;

public class OnlineTests
{
	// A PNG's signature and IHDR with a 3 x 2 image: all that Texture2D.LoadImage reads.
	static readonly byte[] png = { 0x89, (byte)'P', (byte)'N', (byte)'G', 13, 10, 26, 10, 0, 0, 0, 13, (byte)'I', (byte)'H', (byte)'D', (byte)'R', 0, 0, 0, 3, 0, 0, 0, 2 };

	// Runs frames until the callback has given a value (the fetch runs on a real socket).
	static T Await<T>(Func<T> result) where T : class
	{
		// Steps engine frames and sleeps a millisecond between polls, for up to ten seconds; on
		// timeout the caller gets null.
		for (var end = DateTime.Now.AddSeconds(10); result() == null && DateTime.Now < end; Thread.Sleep(1)) Engine.Step();
		return result();
	}

	[Fact]
	public void FileCacheFetchesOnceThenServesTheCopy()
	{
		Play.Start();
		// Port 0 lets the OS pick a free port. The probe is stopped at once so that HttpListener
		// can bind that port on the loopback address.
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		using var server = new HttpListener();
		server.Prefixes.Add("http://127.0.0.1:" + port + "/");
		server.Start();
		int requests = 0;
		Task.Run(() =>
		{
			while (server.IsListening)
			{
				HttpListenerContext context;
				// GetContext throws once Stop closes the listener, and that ends this loop.
				try { context = server.GetContext(); } catch { return; }
				// Counted atomically because this loop runs on a pool thread while the test reads
				// the count on its own thread.
				Interlocked.Increment(ref requests);
				if (context.Request.Url.AbsolutePath == "/skin.png") context.Response.OutputStream.Write(png);
				else context.Response.StatusCode = 404;
				context.Response.Close();
			}
		});
		string url = "http://127.0.0.1:" + port + "/skin.png";

		string path = null;
		FileCache.Get(url, (string p) => path = p);
		Assert.NotNull(Await(() => path));
		Assert.Equal(1, requests);
		Assert.StartsWith(Path.GetFullPath(Path.Combine(Application.persistentDataPath, "FileCache")), path);
		Assert.Equal(png, File.ReadAllBytes(path));

		// From now on the copy is served at once, without asking the server again.
		string again = null; byte[] bytes = null; Texture2D texture = null; Sprite sprite = null;
		FileCache.Get(url, (string p) => again = p);
		FileCache.Get(url, (byte[] b) => bytes = b);
		FileCache.Get(url, (Texture2D t) => texture = t);
		FileCache.Get(url, (Sprite s) => sprite = s);
		Assert.Equal(path, again);
		Assert.Equal(png, bytes);
		Assert.Equal((3, 2), (texture.width, texture.height));
		Assert.Equal(new Rect(0, 0, 3, 2), sprite.rect);
		// Half a second of frames gives any request from the four cached fetches time to reach the
		// server before the count is checked.
		Engine.Wait(0.5f);
		Assert.Equal(1, requests);

		// A failed fetch calls nothing back and caches nothing.
		bool called = false;
		FileCache.Get(url.Replace("skin", "none"), (string p) => called = true);
		// Any non-null value ends the wait once the request for the missing file has reached the
		// server.
		Await(() => requests == 2 ? "" : null);
		Engine.Wait(0.5f);
		Assert.False(called);
		// The folder holds only the first fetch's file, so the 404 left no copy.
		Assert.Single(Directory.GetFiles(Path.Combine(Application.persistentDataPath, "FileCache", "files")));
		server.Stop();
	}

	/// <summary>
	/// GetOnlineParam must leave these defaults when the text is empty, null, not JSON, or holds a
	/// value that does not convert.
	/// </summary>
	class OnlineParams { public int reward = 10; public string notice = "无"; public bool gift; }

	[Fact]
	public void TJCfgReadsOnlineParams()
	{
		Play.Start();
		// Fields are filled from the key/value pairs by name: reward's string "50" still reads as
		// the int 50, and gift's value is a JSON true.
		TJCfg.onlineParam = "[{\"key\":\"reward\",\"value\":\"50\"},{\"key\":\"notice\",\"value\":\"新皮肤\"},{\"key\":\"gift\",\"value\":true}]";
		var p = TJCfg.GetOnlineParam<OnlineParams>();
		Assert.Equal((50, "新皮肤", true), (p.reward, p.notice, p.gift));
		foreach (var text in new[] { "", null, "{broken", "[{\"key\":\"reward\",\"value\":\"many\"}]" })
		{
			TJCfg.onlineParam = text;
			p = TJCfg.GetOnlineParam<OnlineParams>();
			Assert.Equal((10, "无", false), (p.reward, p.notice, p.gift));
		}
	}
}
