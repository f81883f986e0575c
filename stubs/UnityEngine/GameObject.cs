// Stand-in for UnityEngine.GameObject, Component and Behaviour (Unity's engine): components, activation, Find, tags, layers.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		internal bool active = true, prefab;
		Transform tr;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] types)
		{
			this.name = name;
			Attach(types.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
			World.roots.Add(this);
			foreach (var t in types) if (t != typeof(RectTransform) && t != typeof(Transform)) AddComponent(t);
		}

		public Transform transform => tr;
		public GameObject gameObject => this;
		/// <summary>
		/// Any int is kept as the layer here; Unity allows only layers 0 to 31.
		/// </summary>
		public int layer { get; set; }
		/// <summary>
		/// Any string is accepted as a tag here, and CompareTag only compares strings; in Unity
		/// tags are defined in the project and an undefined one is rejected.
		/// </summary>
		public string tag { get; set; } = "Untagged";
		public bool activeSelf => active;
		public bool activeInHierarchy => active && (tr.parent == null || tr.parent.gameObject.activeInHierarchy);
		internal bool InScene => !tr.root.gameObject.prefab && !destroyed;
		public bool CompareTag(string t) => tag == t;

		public void SetActive(bool value)
		{
			if (active == value) return;
			active = value;
			World.Refresh(this);
		}

		internal void Attach(Component c)
		{
			c.go = this;
			if (c is Transform t)
			{
				if (tr != null) { t.Take(tr); components[0] = t; }
				else components.Insert(0, t);
				tr = t;
			}
			else components.Add(c);
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		public Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform))
			{
				if (tr is RectTransform) return tr;
				Attach(new RectTransform());
				return tr;
			}
			foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
				foreach (var need in new[] { req.m_Type0, req.m_Type1 })
					if (need != null && !need.IsAbstract && GetComponent(need) == null) AddComponent(need);
			var c = (Component)Activator.CreateInstance(type, true);
			Attach(c);
			if (c is Canvas && tr is RectTransform rt && tr.parent == null)
			{
				// an overlay canvas covers the screen: a UI object's world position is its screen position
				rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f);
			}
			if (c is MonoBehaviour b) World.Refresh(b);
			return c;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();
		public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();
		// activity counts from this object down: it is searched itself even when inactive, a child when it is activeSelf
		// (the game's scripts rely on this, as in Unity)
		public T[] GetComponentsInChildren<T>(bool includeInactive = false)
		{
			var result = new List<T>();
			void Walk(GameObject g)
			{
				if (!includeInactive && g != this && !g.active) return;
				result.AddRange(g.components.OfType<T>());
				foreach (Transform c in g.tr) Walk(c.gameObject);
			}
			Walk(this);
			return result.ToArray();
		}
		public T GetComponentInParent<T>()
		{
			for (var t = tr; t != null; t = t.parent)
				if (t.gameObject.activeInHierarchy && t.gameObject.GetComponent<T>() is T found && found != null) return found;
			return default;
		}

		/// <summary>Active object by name or by path "A/B/C", searched breadth-first from the scene's roots.</summary>
		public static GameObject Find(string path) => World.Find(path);
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject => go;
		public Transform transform => go?.transform;
		public override string name { get => go?.name; set { if (go != null) go.name = value; } }
		public bool CompareTag(string t) => go.CompareTag(t);
		public T GetComponent<T>() => go.GetComponent<T>();
		public Component GetComponent(Type type) => go.GetComponent(type);
		public T GetComponentInChildren<T>(bool includeInactive = false) => go.GetComponentInChildren<T>(includeInactive);
		public T[] GetComponentsInChildren<T>(bool includeInactive = false) => go.GetComponentsInChildren<T>(includeInactive);
		public T GetComponentInParent<T>() => go.GetComponentInParent<T>();
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;
		public bool enabled
		{
			get => isEnabled;
			set { if (isEnabled == value) return; isEnabled = value; if (this is MonoBehaviour b) World.Refresh(b); }
		}
		public bool isActiveAndEnabled => isEnabled && go != null && go.activeInHierarchy;
	}
}
