// Stand-in for the VELMENEX SDK (analytics): every event is recorded in Events and logged.
using System.Collections.Generic;
using UnityEngine;

namespace VELMENEX.GSA
{
	public class Param
	{
		public string id;
		public Dictionary<string, string> dic = new Dictionary<string, string>();
	}

	public static class Api
	{
		public class Record
		{
			public string kind, id;
			public Dictionary<string, string> dic;
		}

		public static readonly List<Record> Events = new List<Record>();

		static void Note(string kind, Param param)
		{
			var dic = new Dictionary<string, string>(param.dic);
			Events.Add(new Record { kind = kind, id = param.id, dic = dic });
			var text = "VELMENEX.GSA " + kind + " " + param.id;
			foreach (var kv in dic) text += " " + kv.Key + "=" + kv.Value;
			Debug.Log(text);
		}

		public static void Event(Param param) { Note("Event", param); }
		public static void EventBegin(Param param) { Note("EventBegin", param); }
		public static void EventEnd(Param param) { Note("EventEnd", param); }
		public static void PageBegin(Param param) { Note("PageBegin", param); }
		public static void PageEnd(Param param) { Note("PageEnd", param); }
		public static void LevelStart(Param param) { Note("LevelStart", param); }
		public static void LevelFinish(Param param) { Note("LevelFinish", param); }
		public static void LevelFail(Param param) { Note("LevelFail", param); }
		public static void Pay(Param param) { Note("Pay", param); }
		public static void Buy(Param param) { Note("Buy", param); }
		public static void Use(Param param) { Note("Use", param); }
		public static void Bonus(Param param) { Note("Bonus", param); }
	}
}
