// Stand-in for UnityEngine.Object (Unity's engine): fake null, names, Instantiate with reference remapping, Destroy, Find.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		static int nextId;
		internal int id = ++nextId;
		internal bool destroyed;
		string objectName = "";

		public virtual string name { get => objectName; set => objectName = value; }
		public int GetInstanceID() => id;
		/// <summary>
		/// The type is written without its namespace, so a GameObject shows as "Cube (GameObject)",
		/// while Unity writes the full name, as in "Cube (UnityEngine.GameObject)".
		/// </summary>
		public override string ToString() => $"{name} ({GetType().Name})";

		// A destroyed object compares equal to null, as in Unity.
		internal static bool Alive(Object o) => (object)o != null && !o.destroyed;
		public static implicit operator bool(Object o) => Alive(o);
		public static bool operator ==(Object a, Object b)
		{
			if ((object)a == (object)b) return true;
			if ((object)a == null) return !Alive(b);
			if ((object)b == null) return !Alive(a);
			return false;
		}
		public static bool operator !=(Object a, Object b) => !(a == b);
		public override bool Equals(object o) => o is Object ob ? this == ob : o == null && !Alive(this);
		public override int GetHashCode() => id;

		public static T Instantiate<T>(T original) where T : Object => Clone(original, null, false, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object => Clone(original, parent, false, null);
		public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Clone(original, parent, worldPositionStays, null);
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object => Clone(original, null, true, (position, rotation));
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object => Clone(original, parent, true, (position, rotation));

		public static void Destroy(Object obj, float t = 0) { if (Alive(obj)) World.destroyQueue.Add((obj, Time.time + t)); }
		public static void DestroyImmediate(Object obj) => World.DestroyNow(obj);
		/// <summary>
		/// This does nothing in this stub, while Unity keeps the target (or its root GameObject)
		/// alive across scene loads.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) { }

		public static T FindObjectOfType<T>(bool includeInactive = false) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();
		public static T[] FindObjectsOfType<T>(bool includeInactive = false) where T : Object =>
			World.SceneObjects().Where(g => includeInactive || g.activeInHierarchy).SelectMany(g => g.components).OfType<T>()
				.Where(c => includeInactive || !(c is Behaviour b) || b.enabled).ToArray();

		// ---- cloning ----
		static T Clone<T>(T original, Transform parent, bool worldStays, (Vector3 pos, Quaternion rot)? at) where T : Object
		{
			if (!Alive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.gameObject;
			if (source == null)
			{
				var copy = (Object)Activator.CreateInstance(original.GetType(), true);
				CopyFields(original, copy, new Dictionary<Object, Object>());
				copy.name = original.name + "(Clone)";
				return (T)copy;
			}
			var map = new Dictionary<Object, Object>();
			GameObject clone;
			using (World.Defer())
			{
				clone = CloneTree(source, map);
				clone.name = source.name + "(Clone)";
				foreach (var pair in map) if (pair.Key is Component c) CopyFields(c, pair.Value, map);
				var t = clone.transform;
				t.SetParent(parent, worldStays && parent != null);
				if (at != null) { t.position = at.Value.pos; t.rotation = at.Value.rot; }
				else if (parent == null || worldStays) { t.position = source.transform.position; t.rotation = source.transform.rotation; }
			}
			World.Refresh(clone);
			return (T)map[original];
		}

		static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
		{
			var go = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes)
				{ active = src.activeSelf, layer = src.layer, tag = src.tag };
			map[src] = go;
			var st = src.transform; var t = go.transform;
			map[st] = t;
			t.localPosition = st.localPosition; t.localRotation = st.localRotation; t.localScale = st.localScale;
			foreach (var c in src.components)
			{
				if (c is Transform) continue;
				var nc = (Component)Activator.CreateInstance(c.GetType(), true);
				go.Attach(nc);
				if (c is Behaviour b) ((Behaviour)nc).enabled = b.enabled;
				map[c] = nc;
			}
			foreach (Transform child in st) CloneTree(child.gameObject, map).transform.SetParent(t, false);
			return go;
		}

		// Serialized fields (public or [SerializeField]) are copied; references into the cloned hierarchy point at the clones.
		internal static void CopyFields(object from, object to, Dictionary<Object, Object> map)
		{
			for (var type = from.GetType(); type != null && type != typeof(object); type = type.BaseType)
				foreach (var f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly)
						f.SetValue(to, CopyValue(f.GetValue(from), map));
		}

		static object CopyValue(object v, Dictionary<Object, Object> map)
		{
			switch (v)
			{
				case null: return null;
				case Object o: return map.TryGetValue(o, out var m) ? m : o;
				case Array a:
					var arr = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
					for (int i = 0; i < a.Length; i++) arr.SetValue(CopyValue(a.GetValue(i), map), i);
					return arr;
				case IList l when v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>):
					var list = (IList)Activator.CreateInstance(v.GetType());
					foreach (var e in l) list.Add(CopyValue(e, map));
					return list;
				// A dictionary field is copied entry by entry here, while Unity's serializer does
				// not serialize Dictionary fields, so an instantiated copy in Unity keeps the
				// value its field initializer gives.
				case IDictionary d:   // a material's properties
					var dict = (IDictionary)Activator.CreateInstance(v.GetType());
					foreach (DictionaryEntry e in d) dict[e.Key] = CopyValue(e.Value, map);
					return dict;
			}
			var type = v.GetType();
			// The copy takes the value's runtime type, while Unity's serializer (without
			// SerializeReference) builds a plain [Serializable] field as the field's declared
			// type.
			if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && !(v is string) && !(v is Delegate))
			{
				var copy = Activator.CreateInstance(type, true);
				CopyFields(v, copy, map);
				return copy;
			}
			return v;
		}
	}
}
