/*
 * Runs GET requests as coroutines on one hidden helper object that is created on first use and
 * kept across scene loads. The callback runs only when the request has no error; on error a
 * warning is logged instead.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// 发送 GET 请求，成功后回调
/// </summary>
public class UnityWebRequestHelper : MonoBehaviour
{
	static UnityWebRequestHelper ins;

	public static void Get(string url, System.Action<UnityWebRequest> action)
	{
		if (ins == null)
		{
			ins = new GameObject("UnityWebRequestHelper").AddComponent<UnityWebRequestHelper>();
			DontDestroyOnLoad(ins.gameObject);
		}
		ins.StartCoroutine(Send(url, action));
	}

	static IEnumerator Send(string url, System.Action<UnityWebRequest> action)
	{
		// The request is disposed when the coroutine ends, so the callback has to read what it
		// needs before it returns.
		using var request = UnityWebRequest.Get(url);
		request.SendWebRequest();
		while (!request.isDone)
		{
			yield return null;
		}
		if (!string.IsNullOrEmpty(request.error))
		{
			Debug.LogWarning("UnityWebRequest " + url + " : " + request.error);
		}
		else if (action != null)
		{
			action(request);
		}
	}
}
