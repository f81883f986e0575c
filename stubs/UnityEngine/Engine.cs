// Stand-in for Unity's player loop and lifecycle (Awake, OnEnable, Start, Update, FixedUpdate, LateUpdate, OnDisable, OnDestroy),
// plus Time, Debug and the script attributes. Engine is this stand-in's own entry point (not a Unity class).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public static partial class Engine
	{
		/// <summary>Raised once per frame after Update, Invoke and coroutines, before LateUpdate.</summary>
		public static event Action Ticked;
		/// <summary>Exceptions caught in callbacks since the last Load (each is logged, the loop goes on).</summary>
		public static int ExceptionCount;
		/// <summary>Set by the SDK's Quit; ends Run.</summary>
		public static bool QuitRequested;
		internal static bool loading;

		/// <summary>Resets the world, runs build (no Awake there), then Awake/OnEnable of the active objects and [RuntimeInitializeOnLoadMethod] methods.</summary>
		public static void Load(Action build)
		{
			foreach (var g in World.roots.ToArray()) World.DestroyNow(g);
			World.Reset();
			Time.Reset();
			Input.Reset();
			Resources.Reset();
			ExceptionCount = 0;
			QuitRequested = false;
			loading = true;
			try { build?.Invoke(); }
			finally { loading = false; }
			foreach (var g in World.roots.ToArray()) World.Refresh(g);
			var assemblies = AppDomain.CurrentDomain.GetAssemblies().Where(a => a.GetReferencedAssemblies().Any(r => r.Name == "Stubs"));
			if (build != null) assemblies = assemblies.Append(build.Method.DeclaringType.Assembly).Distinct();
			foreach (var m in assemblies.SelectMany(SafeTypes)
				.SelectMany(t => t.GetMethods(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				.Where(m => m.IsDefined(typeof(RuntimeInitializeOnLoadMethodAttribute))))
				World.Guard(() => m.Invoke(null, null));
		}
		static Type[] SafeTypes(Assembly a) { try { return a.GetTypes(); } catch (ReflectionTypeLoadException e) { return e.Types.Where(t => t != null).ToArray(); } }

		/// <summary>A GameObject kept outside the scene: no lifecycle, not found by Find; children added to it are prefab too.</summary>
		public static GameObject Prefab(string name) => new GameObject(name) { prefab = true };

		/// <summary>An in-memory asset for Resources.Load/LoadAll.</summary>
		public static void AddResource(string path, Object asset) => Resources.added[path] = asset;

		/// <summary>Runs frames for that long (at least one).</summary>
		public static void Wait(float seconds)
		{
			float end = Time.unscaledTime + seconds - 1e-4f;
			do Step(); while (Time.unscaledTime < end);
		}

		/// <summary>One frame of 1/60 s.</summary>
		public static void Step()
		{
			Time.Advance();
			var all = World.behaviours.ToArray();
			foreach (var b in all)
				if (b.onEnabled && !b.started && !b.destroyed)
				{
					b.started = true;
					if (World.Call(b, "Start") is System.Collections.IEnumerator routine) b.StartCoroutine(routine);
				}
			while (Time.fixedTime + Time.fixedDeltaTime <= Time.time + 1e-5f)
			{
				Time.fixedTime += Time.fixedDeltaTime;
				Time.inFixed = true;
				foreach (var b in World.behaviours.ToArray()) if (b.onEnabled && b.started && !b.destroyed) World.Call(b, "FixedUpdate");
				Physics.Step(Time.fixedDeltaTime);
				Time.inFixed = false;
			}
			Input.Dispatch();
			foreach (var b in all) if (b.onEnabled && b.started && !b.destroyed) World.Call(b, "Update");
			World.RunInvokes();
			World.RunCoroutines(false);
			if (Ticked != null) foreach (Action a in Ticked.GetInvocationList()) World.Guard(a);
			foreach (var b in World.behaviours.ToArray()) if (b.onEnabled && b.started && !b.destroyed) World.Call(b, "LateUpdate");
			World.RunCoroutines(true);
			foreach (var d in World.destroyQueue.ToArray())
				if (d.at <= Time.time) { World.destroyQueue.Remove(d); World.DestroyNow(d.obj); }
			Input.EndFrame();
			World.behaviours.RemoveAll(b => b.destroyed);
			World.coroutines.RemoveAll(c => c.done);
		}
	}

	/// <summary>The scene's state and the lifecycle calls.</summary>
	internal static class World
	{
		internal static readonly List<GameObject> roots = new List<GameObject>();
		internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static readonly List<(Object obj, float at)> destroyQueue = new List<(Object, float)>();
		static int deferred;
		static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

		internal sealed class Invocation
		{
			internal readonly MonoBehaviour target; internal readonly string method; internal float at; internal readonly float repeat;
			internal Invocation(MonoBehaviour target, string method, float at, float repeat) { this.target = target; this.method = method; this.at = at; this.repeat = repeat; }
		}

		internal static void Reset()
		{
			roots.Clear(); behaviours.Clear(); coroutines.Clear(); invokes.Clear(); destroyQueue.Clear(); deferred = 0;
		}

		internal static IEnumerable<GameObject> SceneObjects()
		{
			var queue = new Queue<GameObject>(roots.Where(g => !g.prefab));
			while (queue.Count > 0)
			{
				var g = queue.Dequeue();
				yield return g;
				foreach (Transform c in g.transform) queue.Enqueue(c.gameObject);
			}
		}

		// Hierarchy order (depth first), from the roots.
		internal static IEnumerable<GameObject> Walk(GameObject g)
		{
			yield return g;
			foreach (Transform c in g.transform) foreach (var d in Walk(c.gameObject)) yield return d;
		}

		/// <summary>The active object at the path; with firstOfName, a step without "#n" is the first of its name (as the screen shows it).</summary>
		internal static GameObject Find(string path, bool firstOfName = false)
		{
			var parts = path.Trim('/').Split('/');
			foreach (var g in SceneObjects())
			{
				if (!g.activeInHierarchy || !Named(g, parts[^1], firstOfName)) continue;
				var t = g.transform; int i = parts.Length - 1;
				while (i > 0 && t.parent != null && Named(t.parent.gameObject, parts[i - 1], firstOfName)) { t = t.parent; i--; }
				if (i == 0 && (!path.StartsWith("/") || t.parent == null)) return g;
			}
			return null;
		}

		// a path step "name#n" is the n-th of the siblings of that name
		static bool Named(GameObject g, string step, bool firstOfName)
		{
			int hash = step.LastIndexOf('#');
			if (hash < 0 || !int.TryParse(step.Substring(hash + 1), out int n)) return g.name == step && (!firstOfName || Twin(g) == 1);
			return g.name == step.Substring(0, hash) && Twin(g) == n;
		}

		/// <summary>1 + the siblings of the same name before it.</summary>
		internal static int Twin(GameObject g)
		{
			var siblings = g.transform.parent != null ? g.transform.parent.children.Select(t => t.gameObject) : roots.Where(r => !r.prefab);
			return siblings.TakeWhile(s => s != g).Count(s => s.name == g.name) + 1;
		}

		// ---- lifecycle ----
		internal sealed class Deferral : IDisposable { public void Dispose() => deferred--; }
		internal static IDisposable Defer() { deferred++; return new Deferral(); }

		internal static void Refresh(GameObject g)
		{
			if (deferred > 0 || Engine.loading || g.destroyed) return;
			foreach (var o in Walk(g).ToArray())
				foreach (var b in o.components.OfType<MonoBehaviour>().ToArray()) Refresh(b);
		}

		internal static void Refresh(MonoBehaviour b)
		{
			// Unlike Unity, which runs Awake and OnEnable as soon as a script is added to an
			// active object, nothing runs here while loading or inside a Defer; the script waits
			// for a later Refresh.
			if (deferred > 0 || Engine.loading || b.destroyed) return;
			var g = b.gameObject;
			bool live = g.InScene && g.activeInHierarchy;
			if (live && !b.awoken)
			{
				b.awoken = true;
				behaviours.Add(b);
				Call(b, "Awake");
				if (b.destroyed) return;
				live = g.InScene && g.activeInHierarchy;
			}
			bool want = live && b.enabled;
			if (want && !b.onEnabled) { b.onEnabled = true; Call(b, "OnEnable"); }
			else if (!want && b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
			if (!live) foreach (var c in coroutines) if (c.owner == b) c.done = true;
		}

		internal static void DestroyNow(Object o)
		{
			if (!Object.Alive(o)) return;
			switch (o)
			{
				case GameObject g:
					var all = Walk(g).ToArray();
					var scripts = all.SelectMany(x => x.components.OfType<MonoBehaviour>()).ToArray();
					foreach (var b in scripts) if (b.onEnabled) { b.onEnabled = false; Call(b, "OnDisable"); }
					foreach (var b in scripts) if (b.awoken) Call(b, "OnDestroy");
					if (g.destroyed) return;
					if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform); else roots.Remove(g);
					foreach (var x in all) { x.destroyed = true; foreach (var c in x.components) c.destroyed = true; }
					foreach (var c in coroutines) if (c.owner.destroyed) c.done = true;
					break;
				case Transform t:
					Debug.LogError("Destroying the transform component is not permitted; destroy the GameObject instead.");
					break;
				case Component c:
					if (c is MonoBehaviour mb)
					{
						if (mb.onEnabled) { mb.onEnabled = false; Call(mb, "OnDisable"); }
						if (mb.awoken) Call(mb, "OnDestroy");
						foreach (var co in coroutines) if (co.owner == mb) co.done = true;
					}
					c.gameObject.components.Remove(c);
					c.destroyed = true;
					break;
				default:
					o.destroyed = true;
					break;
			}
		}

		static MethodInfo Method(Type type, string name, int args)
		{
			if (methods.TryGetValue((type, name, args), out var m)) return m;
			for (var t = type; t != null && m == null && t != typeof(Object); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == args);
			return methods[(type, name, args)] = m;
		}

		/// <summary>Calls the named message (any visibility) if the script has it; an exception is logged and counted.</summary>
		internal static object Call(MonoBehaviour b, string name, object arg = null, bool withArg = false)
		{
			var m = Method(b.GetType(), name, withArg ? 1 : 0);
			if (m == null) return null;
			object result = null;
			Guard(() => result = m.Invoke(b, withArg ? new[] { arg } : null));
			return result;
		}

		internal static bool CallByName(MonoBehaviour b, string name, object arg)
		{
			var m = arg != null ? Method(b.GetType(), name, 1) ?? Method(b.GetType(), name, 0) : Method(b.GetType(), name, 0);
			if (m == null) return false;
			Guard(() => m.Invoke(b, m.GetParameters().Length == 1 ? new[] { arg } : null));
			return true;
		}

		internal static void Guard(Action a)
		{
			try { a(); }
			catch (Exception e) { Report(e); }
		}

		internal static void Report(Exception e)
		{
			while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
			Engine.ExceptionCount++;
			Debug.LogException(e);
		}

		internal static void RunInvokes()
		{
			foreach (var i in invokes.ToArray())
			{
				if (!Object.Alive(i.target)) { invokes.Remove(i); continue; }
				if (Time.time < i.at) continue;
				if (i.repeat > 0) i.at += i.repeat; else invokes.Remove(i);
				if (!CallByName(i.target, i.method, null)) Debug.LogError($"Trying to Invoke method: {i.target.GetType().Name}.{i.method} couldn't be called.");
			}
		}

		internal static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in coroutines.ToArray())
			{
				if (c.done) continue;
				if (!Object.Alive(c.owner)) { c.done = true; continue; }
				if (c.Ready(endOfFrame)) c.Advance();
			}
		}
	}

	public static class Time
	{
		/// <summary>
		/// Every frame advances exactly 1/60 s of simulated time whatever the real clock does, and
		/// unscaled values equal scaled ones; in Unity deltaTime is the measured length of the
		/// previous frame.
		/// </summary>
		const float Frame = 1f / 60f;
		internal static bool inFixed;
		/// <summary>1/60 s a frame; fixedDeltaTime inside FixedUpdate and physics.</summary>
		public static float deltaTime => inFixed ? fixedDeltaTime : Frame;
		public static float unscaledDeltaTime => Frame;
		public static float time { get; private set; }
		public static float unscaledTime => time;
		internal static float fixedTime;
		/// <summary>
		/// Fixed at 0.02 s and read-only here; in Unity 0.02 is only the default and the property
		/// can be set.
		/// </summary>
		public static float fixedDeltaTime => 0.02f;
		public static int frameCount { get; private set; }

		internal static void Reset() { time = fixedTime = 0; frameCount = 0; }
		internal static void Advance() { frameCount++; time = frameCount * Frame; }
	}

	public static class Debug
	{
		/// <summary>
		/// Messages go to standard output with a text prefix here; Unity sends them to its console
		/// and log file tagged with a log type.
		/// </summary>
		public static void Log(object message) => Console.Out.WriteLine(message);
		public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.Out.WriteLine("Error: " + message);
		/// <summary>The exception and the game's frames of its stack (reflection frames left out).</summary>
		public static void LogException(Exception e) => Console.Out.WriteLine("Exception: " + e.GetType().Name + ": " + e.Message + "\n" +
			string.Join("\n", (e.StackTrace ?? "").Split('\n').Where(l => !l.Contains(" System.Reflection.") && !l.Contains("InvokeStub_")).Select(l => l.TrimEnd())));
	}

	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	/// <summary>
	/// The item name is ignored here; Unity keeps it as the label of the menu entry.
	/// </summary>
	[AttributeUsage(AttributeTargets.Method)] public sealed class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
	[AttributeUsage(AttributeTargets.Method)] public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		internal readonly Type m_Type0, m_Type1;
		public RequireComponent(Type type) { m_Type0 = type; }
		public RequireComponent(Type type, Type type2) { m_Type0 = type; m_Type1 = type2; }
	}
}
