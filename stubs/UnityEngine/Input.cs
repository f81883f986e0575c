// Stand-in for UnityEngine.Input, KeyCode and Screen (Unity's engine): the pointer and keys as fed by the player loop's commands.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public enum KeyCode { None = 0, Escape = 27, X = 120, Z = 122 }

	public static class Screen
	{
		public static int width => 1080;
		public static int height => 1920;
	}

	public static class Input
	{
		static bool held, down, up;
		static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
		static readonly Queue<char> pointerEvents = new Queue<char>();   // 'd' down, 'u' up: handed to the UI in the next frame
		static GameObject pressed, clickTarget;

		public static Vector3 mousePosition { get; private set; }
		public static bool multiTouchEnabled { get; set; }
		public static bool GetMouseButtonDown(int button) => button == 0 && down;
		public static bool GetMouseButton(int button) => button == 0 && held;
		public static bool GetMouseButtonUp(int button) => button == 0 && up;
		public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);

		internal static void Reset() { held = down = up = false; keysDown.Clear(); pointerEvents.Clear(); pressed = clickTarget = null; mousePosition = Vector3.zero; }
		internal static void Touch(float x, float y) { mousePosition = new Vector3(x, y); down = held = true; pointerEvents.Enqueue('d'); }
		internal static void Drag(float x, float y) { mousePosition = new Vector3(x, y); if (!held) Touch(x, y); }
		internal static void Release() { if (!held) return; held = false; up = true; pointerEvents.Enqueue('u'); }
		internal static void Key(KeyCode key) => keysDown.Add(key);
		internal static void EndFrame() { down = up = false; keysDown.Clear(); }

		// The UI's pointer events, as Unity's event system sends them in the frame's Update.
		internal static void Dispatch()
		{
			while (pointerEvents.Count > 0)
			{
				var data = new PointerEventData();
				var hit = UIHit(mousePosition);
				if (pointerEvents.Dequeue() == 'd')
				{
					pressed = Handler<IPointerDownHandler>(hit) ?? Handler<IPointerClickHandler>(hit);
					clickTarget = Handler<IPointerClickHandler>(hit);
					Send<IPointerDownHandler>(pressed, h => h.OnPointerDown(data));
				}
				else
				{
					Send<IPointerUpHandler>(pressed, h => h.OnPointerUp(data));
					if (clickTarget != null && Handler<IPointerClickHandler>(hit) == clickTarget)
						Send<IPointerClickHandler>(clickTarget, h => h.OnPointerClick(data));
					Send<IPointerExitHandler>(pressed, h => h.OnPointerExit(data));
					pressed = clickTarget = null;
				}
			}
		}

		static void Send<T>(GameObject target, System.Action<T> call)
		{
			if (target == null || !target.activeInHierarchy) return;
			foreach (var h in target.GetComponents<T>().ToArray())
				if (!(h is Behaviour b) || b.enabled) World.Guard(() => call(h));
		}

		static GameObject Handler<T>(GameObject hit)
		{
			for (var t = hit?.transform; t != null; t = t.parent)
				if (t.gameObject.components.Any(c => c is T && (!(c is Behaviour b) || b.enabled))) return t.gameObject;
			return null;
		}

		/// <summary>The last active UI object under the point in hierarchy order that takes the pointer (a raycast target or a handler).</summary>
		internal static GameObject UIHit(Vector2 p)
		{
			GameObject hit = null;
			foreach (var canvas in UIView.Canvases())
				foreach (var g in UIView.Visible(canvas.gameObject))
					if (UIView.TakesPointer(g, p, canvas)) hit = g;
			return hit;
		}
	}
}
