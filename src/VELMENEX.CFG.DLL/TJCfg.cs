/*
 * Static facade over VELMENEX.CFG.Api that exposes its sync and shield flags. It also keeps an
 * in-memory module state table and turns the onlineParam JSON into a typed object.
 */
using System.Collections;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

public static class TJCfg
{
	static Dictionary<string, string> moduleStates = new Dictionary<string, string>();

	/// <summary>
	/// When positive, TJIap.Purchase overwrites the product price with this value.
	/// </summary>
	public static float testPrice = 0;

	public static string onlineParam;

	public enum ModuleType
	{
		hutui,
		wugan,
		lockscreen,
		gdt,
		yixin,
		taokouling
	}

	public static bool config { get { return VELMENEX.CFG.Api.synced; } }
	public static bool adOpen { get { return !VELMENEX.CFG.Api.shield; } }

	public static bool GetModuleState(ModuleType type)
	{
		return GetModuleState(type.ToString());
	}

	public static bool GetModuleState(string type)
	{
		// Modules are on by default: an unset key gives true, "off" gives false, and any other
		// value, including "OFF", gives true.
		return !moduleStates.ContainsKey(type) || moduleStates[type] != "off";
	}

	public static void SetModuleState(string type, string state)
	{
		moduleStates[type] = state;
	}

	/// <summary>
	/// Expects a JSON array of objects with key and value fields and flattens it into one object,
	/// e.g. [{"key":"a","value":1}] becomes {"a":1} before binding to T; a repeated key keeps its
	/// last value.
	/// </summary>
	public static T GetOnlineParam<T>() where T : new()
	{
		if (!string.IsNullOrEmpty(onlineParam))
		{
			try
			{
				var kvs = new Dictionary<object, object>();
				foreach (var param in JsonConvert.DeserializeObject<IList<IDictionary>>(onlineParam))
				{
					kvs[param["key"]] = param["value"];
				}
				return JsonConvert.DeserializeObject<T>(JsonConvert.SerializeObject(kvs));
			}
			catch (System.Exception e)
			{
				Debug.LogException(e);
			}
		}
		// Also reached after a parse or binding failure has been logged, so callers get defaults
		// rather than an exception.
		return new T();
	}

	public static void WaitForData(System.Action action)
	{
		VELMENEX.CFG.Api.WaitSync(action);
	}
}
