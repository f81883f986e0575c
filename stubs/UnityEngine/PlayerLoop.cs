// Stand-in for the player's hands and eyes: the player-loop commands read from a text stream (a tap on a button,
// typing, the pointer, keys, waiting) and the screen read as text. Part of this stand-in's own Engine class.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
	public static partial class Engine
	{
		const string Usage = "commands: click <path> | send <path> <Method> [arg] | type <path> <text> | touch <x> <y> | drag <x> <y> | release | key <KeyCode> | wait <seconds> | screen | quit";

		/// <summary>The active UI under each canvas, one object a line, indented by depth.</summary>
		public static string ReadScreen() => UIView.Read();

		/// <summary>Commands line by line until quit, the SDK's Quit or the end of input.</summary>
		public static void Run(TextReader input, TextWriter output)
		{
			string line;
			Wait(0.5f); // the first frames run before the player acts: the first screen has opened
			while (!QuitRequested && (line = input.ReadLine()) != null)
				if (!Execute(line, output)) break;
		}

		/// <summary>One command, then at least one frame (except `screen`); false on quit.</summary>
		public static bool Execute(string line, TextWriter output)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#")) return true;
			var parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
			string Rest(int from) => string.Join(" ", parts.Skip(from));
			bool Num(int i, out float v) { v = 0; return parts.Length > i && float.TryParse(parts[i], NumberStyles.Float, CultureInfo.InvariantCulture, out v); }
			switch (parts[0])
			{
				case "quit":
					return false;
				case "screen":
					output.Write(ReadScreen());
					output.Flush();
					return true;
				case "wait" when Num(1, out float s):
					Wait(s);
					break;
				case "touch" when Num(1, out float x) && Num(2, out float y):
					Input.Touch(x, y); Step();
					break;
				case "drag" when Num(1, out float x) && Num(2, out float y):
					Input.Drag(x, y); Step();
					break;
				case "release":
					Input.Release(); Step();
					break;
				case "key" when parts.Length == 2 && Enum.TryParse(parts[1], true, out KeyCode key):
					Input.Key(key); Step();
					break;
				case "type" when parts.Length >= 2:
					var field = FindByPath(parts[1])?.GetComponent<InputField>();
					if (field == null) output.WriteLine($"no input field at {parts[1]}");
					else field.text = Rest(2);
					Step();
					break;
				case "click" when parts.Length == 2:
					// a tap on a button that the player sees: active in the hierarchy and enabled, through its onClick (the scene's wiring)
					var button = FindByPath(parts[1])?.GetComponent<Button>();
					if (button == null || !button.isActiveAndEnabled) { output.WriteLine($"no button to press at {parts[1]}"); break; }
					button.OnPointerClick(new EventSystems.PointerEventData());
					Step();
					break;
				case "send" when parts.Length >= 3:
					Send(parts[1], parts[2], parts.Length > 3 ? Rest(3) : null, output);
					Step();
					break;
				default:
					output.WriteLine(Usage);
					break;
			}
			output.Flush();
			return !QuitRequested;
		}

		static GameObject FindByPath(string path) => World.Find(path, true);

		// as a button's persistent listener: the public method of that name on the object's components
		static void Send(string path, string method, string arg, TextWriter output)
		{
			var target = FindByPath(path);
			if (target == null) { output.WriteLine($"no object at {path}"); return; }
			bool called = false;
			foreach (var c in target.components.OfType<MonoBehaviour>().ToArray())
			{
				var m = c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
					.Where(x => x.Name == method && x.GetParameters().Length == (arg == null ? 0 : 1))
					.FirstOrDefault(x => arg == null || Parse(arg, x.GetParameters()[0].ParameterType, out _));
				if (m == null) continue;
				object[] args = arg == null ? null : new[] { Parse(arg, m.GetParameters()[0].ParameterType, out var v) ? v : null };
				World.Guard(() => m.Invoke(c, args));
				called = true;
			}
			if (!called) output.WriteLine($"nothing called: no public {method}({arg}) on {path}");
		}

		static bool Parse(string s, Type type, out object value)
		{
			var inv = CultureInfo.InvariantCulture;
			value = null;
			if (type == typeof(string)) value = s;
			else if (type == typeof(int) && int.TryParse(s, NumberStyles.Integer, inv, out int i)) value = i;
			else if (type == typeof(float) && float.TryParse(s, NumberStyles.Float, inv, out float f)) value = f;
			else if (type == typeof(bool) && bool.TryParse(s, out bool b)) value = b;
			else if (type.IsEnum && Enum.TryParse(type, s, true, out var e)) value = e;
			return value != null;
		}
	}
}
