// Stand-in for UnityEngine.UI, UnityEngine.EventSystems and UnityEngine.Events (Unity's UI): plain UI state,
// pointer handlers, and the screen read as text (UIView).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine.Events
{
	public delegate void UnityAction();

	[Serializable]
	public class UnityEvent
	{
		List<UnityAction> calls = new List<UnityAction>();   // added at run time: not serialized, so Instantiate does not copy them
		public void AddListener(UnityAction call) => calls.Add(call);
		/// <summary>
		/// Only listeners added by AddListener are called, while Unity's UnityEvent also calls the
		/// persistent calls set up in the inspector, which this stub does not keep.
		/// </summary>
		public void Invoke() { foreach (var c in calls.ToArray()) c(); }
	}
}

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData eventData); }

	public class PointerEventData { }

	public class UIBehaviour : MonoBehaviour
	{
		protected virtual void Start() { }
	}
}

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Graphic : UIBehaviour
	{
		public Color color = Color.white;
		/// <summary>Takes the pointer (blocks what lies under it) when true.</summary>
		public bool raycastTarget = true;
	}

	public class Text : Graphic
	{
		public string text = "";
	}

	public class Image : Graphic
	{
		public Sprite sprite;
		public void SetNativeSize()
		{
			if (sprite != null && transform is RectTransform rt) rt.sizeDelta = new Vector2(sprite.rect.width, sprite.rect.height);
		}
	}

	public class Selectable : UIBehaviour { }

	public class Button : Selectable, IPointerDownHandler, IPointerUpHandler, IPointerClickHandler, IPointerExitHandler
	{
		public Events.UnityEvent onClick = new Events.UnityEvent();
		/// <summary>
		/// These three handlers are empty, so pressing, releasing or leaving a button changes no
		/// state, while Unity's Selectable moves through its highlighted and pressed transitions.
		/// </summary>
		public virtual void OnPointerDown(PointerEventData eventData) { }
		public virtual void OnPointerUp(PointerEventData eventData) { }
		public virtual void OnPointerExit(PointerEventData eventData) { }
		/// <summary>
		/// No interactable flag or pointer-button check exists here, while Unity calls onClick only
		/// for a left click on an active button that is interactable.
		/// </summary>
		public virtual void OnPointerClick(PointerEventData eventData) { if (isActiveAndEnabled) onClick.Invoke(); }
	}

	public class Slider : Selectable
	{
		[SerializeField] float m_Value;
		/// <summary>
		/// The value is always clamped to 0 to 1 and raises no event, while Unity clamps to
		/// minValue and maxValue and calls onValueChanged.
		/// </summary>
		public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
	}

	public class InputField : Selectable
	{
		/// <summary>
		/// This is a plain field, so setting it raises no event, while Unity's InputField.text
		/// setter calls onValueChanged.
		/// </summary>
		public string text = "";
	}
}

namespace UnityEngine
{
	public interface ICanvasRaycastFilter { bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera); }

	[RequireComponent(typeof(RectTransform))]
	public sealed class Canvas : Behaviour { }

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1;
	}

	/// <summary>Old immediate-mode text (shown by `screen` like a Text).</summary>
	public sealed class GUIText : Behaviour
	{
		public string text = "";
	}

	public static class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint) => cam == null ? (Vector2)worldPoint : (Vector2)cam.WorldToScreenPoint(worldPoint);
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = rect.InverseTransformPoint(UIView.ScreenToWorld(screenPoint, rect));
			// The camera is ignored and the result is always true, while Unity projects the point
			// through a given camera onto the rectangle's plane and returns false when it cannot.
			return true;
		}
	}

	/// <summary>The UI as the player sees it: canvases, screen rectangles, and the screen read as text.</summary>
	internal static class UIView
	{
		// An overlay canvas: its root sits at the screen's centre and a UI object's world position is its screen position.
		internal static IEnumerable<Canvas> Canvases() =>
			World.SceneObjects().Where(g => g.activeInHierarchy).Select(g => g.GetComponent<Canvas>())
				.Where(c => c != null && c.enabled && c.transform.parent?.GetComponentInParent<Canvas>() == null);

		internal static Canvas RootCanvas(Transform t)
		{
			Canvas found = null;
			for (; t != null; t = t.parent) found = t.GetComponent<Canvas>() ?? found;
			return found;
		}

		static Vector3 Offset(Canvas canvas) => canvas == null ? Vector3.zero : new Vector3(Screen.width / 2f, Screen.height / 2f) - canvas.transform.position;
		internal static Vector3 ScreenToWorld(Vector2 screen, Transform t) => (Vector3)screen - Offset(RootCanvas(t));

		internal static Rect ScreenRect(Transform t, Canvas canvas)
		{
			var size = t is RectTransform rt ? rt.sizeDelta : Vector2.zero;
			if (size.x == 0 && size.y == 0) return new Rect(0, 0, Screen.width, Screen.height);
			Vector3 s = t.lossyScale, p = t.position + Offset(canvas);
			float w = size.x * Mathf.Abs(s.x), h = size.y * Mathf.Abs(s.y);
			return new Rect(p.x - w / 2, p.y - h / 2, w, h);
		}

		/// <summary>Active objects of the subtree in hierarchy order, without the ones a CanvasGroup hides.</summary>
		internal static IEnumerable<GameObject> Visible(GameObject g)
		{
			if (!g.activeInHierarchy || g.GetComponent<CanvasGroup>() is CanvasGroup cg && cg.enabled && cg.alpha <= 0) yield break;
			yield return g;
			foreach (Transform c in g.transform) foreach (var d in Visible(c.gameObject)) yield return d;
		}

		internal static bool TakesPointer(GameObject g, Vector2 p, Canvas canvas)
		{
			if (!g.components.Any(c => c is Graphic gr && gr.raycastTarget && gr.enabled || c is IEventSystemHandler && (!(c is Behaviour b) || b.enabled))) return false;
			if (!ScreenRect(g.transform, canvas).Contains(p)) return false;
			for (var t = g.transform; t != null; t = t.parent)
				foreach (var c in t.gameObject.components)
					if (c is ICanvasRaycastFilter f && !f.IsRaycastLocationValid(p, null)) return false;
			return true;
		}

		internal static string Read()
		{
			var sb = new StringBuilder();
			foreach (var canvas in Canvases()) Write(canvas.gameObject, 0, sb, canvas);
			return sb.ToString();
		}

		// what a script moved off the screen (as the name labels of the fallen) or shrank to nothing (as the kill banner) is not seen
		static bool OffScreen(Transform t, Canvas canvas)
		{
			if (t.localScale.x == 0 || t.localScale.y == 0) return true;
			var size = t is RectTransform rt ? rt.sizeDelta : Vector2.zero;
			Vector3 s = t.lossyScale, p = t.position + Offset(canvas);
			float w = size.x * Mathf.Abs(s.x) / 2, h = size.y * Mathf.Abs(s.y) / 2;
			return p.x + w < 0 || p.x - w > Screen.width || p.y + h < 0 || p.y - h > Screen.height;
		}

		static bool Write(GameObject g, int depth, StringBuilder sb, Canvas canvas)
		{
			if (!g.activeInHierarchy || g.GetComponent<CanvasGroup>() is CanvasGroup cg && cg.enabled && cg.alpha <= 0 || OffScreen(g.transform, canvas)) return false;
			var line = new StringBuilder(new string(' ', depth * 2)).Append(g.name);
			int twin = World.Twin(g);
			if (twin > 1) line.Append('#').Append(twin);   // the path step that reaches it
			bool shows = false;
			foreach (var c in g.components)
			{
				string part = c switch
				{
					Text t when t.enabled && t.text != "" => "\"" + t.text.Replace("\n", "\\n") + "\"",
					GUIText t when t.enabled && t.text != "" => "\"" + t.text + "\"",
					InputField f => $"[input: {f.text}]",
					Slider s => "[slider: " + s.value.ToString("0.##", CultureInfo.InvariantCulture) + "]",
					Button _ => "[button]",
					_ => null
				};
				if (part != null) { line.Append(' ').Append(part); shows = true; }
			}
			int mark = sb.Length;
			sb.Append(line).Append('\n');
			bool any = false;
			foreach (Transform c in g.transform) any |= Write(c.gameObject, depth + 1, sb, canvas);
			if (!shows && !any) { sb.Length = mark; return false; }
			return true;
		}
	}
}
