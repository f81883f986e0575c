// Stand-in for Unity's physics (PhysX): rigidbodies moved by velocity and gravity each fixed step, sphere/box colliders,
// trigger and collision messages when colliders start, keep or stop overlapping, static floors and walls that stop
// dynamic bodies, friction at solid contacts, dynamic bodies pushing each other apart by their masses, layer pairs that
// ignore each other (the collision matrix), and Raycast against collider bounds.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public enum ForceMode { Force, Acceleration }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1;
		public bool useGravity = true;
		[SerializeField] bool kinematic;
		/// <summary>A kinematic body is moved only by its transform: it keeps no velocity and forces don't move it.</summary>
		public bool isKinematic { get => kinematic; set { kinematic = value; if (value) velocity = Vector3.zero; } }
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
		{
			if (!kinematic) velocity += force * Time.fixedDeltaTime / (mode == ForceMode.Force ? mass : 1);
		}
		public Vector3 position { get => transform.position; set => transform.position = value; }
		public void MovePosition(Vector3 position) => transform.position = position;
		public void MoveRotation(Quaternion rotation) => transform.rotation = rotation;
	}

	public abstract class Collider : Component
	{
		public bool enabled = true, isTrigger;
		public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
		internal abstract Shape WorldShape();
	}
	public class SphereCollider : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		internal override Shape WorldShape()
		{
			Vector3 s = transform.lossyScale;
			float r = radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z)));
			return new Shape(transform.TransformPoint(center), new Vector3(r, r, r), true);
		}
	}
	public class BoxCollider : Collider
	{
		public Vector3 center, size = Vector3.one;
		internal override Shape WorldShape() => Shape.Box(transform, center, size);
	}
	/// <summary>A mesh is taken as the unit box of its transform.</summary>
	public class MeshCollider : Collider
	{
		internal override Shape WorldShape() => Shape.Box(transform, Vector3.zero, Vector3.one);
	}

	/// <summary>A sphere (radius in half.x) or an axis-aligned box.</summary>
	internal readonly struct Shape
	{
		internal readonly Vector3 center, half; internal readonly bool sphere;
		internal Shape(Vector3 center, Vector3 half, bool sphere) { this.center = center; this.half = half; this.sphere = sphere; }
		internal static Shape Box(Transform t, Vector3 center, Vector3 size)
		{
			Vector3 h = Vector3.Scale(size, t.lossyScale) / 2;
			Quaternion q = t.rotation;
			Vector3 ax = q * new Vector3(h.x, 0, 0), ay = q * new Vector3(0, h.y, 0), az = q * new Vector3(0, 0, h.z);
			var half = new Vector3(Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x), Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y), Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
			return new Shape(t.TransformPoint(center), half, false);
		}
		Vector3 Closest(Vector3 p) => new Vector3(Mathf.Clamp(p.x, center.x - half.x, center.x + half.x), Mathf.Clamp(p.y, center.y - half.y, center.y + half.y), Mathf.Clamp(p.z, center.z - half.z, center.z + half.z));

		/// <summary>How far b must move (along the returned vector) to stop overlapping a; null when apart (with a small skin).</summary>
		internal static Vector3? Separation(Shape a, Shape b)
		{
			const float skin = 0.01f;
			Vector3 gap = b.center - a.center, reach = a.half + b.half;   // apart along an axis: no contact (cheap, most pairs)
			if (Math.Abs(gap.x) > reach.x + skin || Math.Abs(gap.y) > reach.y + skin || Math.Abs(gap.z) > reach.z + skin) return null;
			if (a.sphere && b.sphere)
			{
				Vector3 d = b.center - a.center; float pen = a.half.x + b.half.x - d.magnitude;
				return pen < -skin ? null : (d.sqrMagnitude > 1e-10f ? d.normalized : Vector3.up) * Math.Max(pen, 0);
			}
			if (a.sphere || b.sphere)
			{
				bool flip = a.sphere;
				Shape s = flip ? a : b, box = flip ? b : a;
				Vector3 c = box.Closest(s.center), d = s.center - c;
				float dist = d.magnitude;
				if (dist > s.half.x + skin) return null;
				Vector3 push = dist > 1e-6f ? d / dist * Math.Max(s.half.x - dist, 0) : BoxPush(box, s.center, new Vector3(s.half.x, s.half.x, s.half.x));
				return flip ? -push : push;
			}
			Vector3 delta = b.center - a.center, sum = a.half + b.half;
			if (Math.Abs(delta.x) > sum.x + skin || Math.Abs(delta.y) > sum.y + skin || Math.Abs(delta.z) > sum.z + skin) return null;
			return BoxPush(a, b.center, b.half);
		}
		static Vector3 BoxPush(Shape box, Vector3 c, Vector3 h)
		{
			Vector3 d = c - box.center, pen = box.half + h - new Vector3(Math.Abs(d.x), Math.Abs(d.y), Math.Abs(d.z));
			pen = Vector3.Max(pen, Vector3.zero);
			if (pen.y <= pen.x && pen.y <= pen.z) return new Vector3(0, d.y < 0 ? -pen.y : pen.y, 0);
			if (pen.x <= pen.z) return new Vector3(d.x < 0 ? -pen.x : pen.x, 0, 0);
			return new Vector3(0, 0, d.z < 0 ? -pen.z : pen.z);
		}

		/// <summary>Distance along the ray to the shape, or null.</summary>
		internal float? Ray(Vector3 o, Vector3 dir)
		{
			if (sphere)
			{
				Vector3 m = o - center; float b = Vector3.Dot(m, dir), c = m.sqrMagnitude - half.x * half.x;
				if (c > 0 && b > 0) return null;
				float disc = b * b - c;
				return disc < 0 ? null : Math.Max(0, -b - MathF.Sqrt(disc));
			}
			float tmin = 0, tmax = float.MaxValue;
			for (int i = 0; i < 3; i++)
			{
				float oi = i == 0 ? o.x : i == 1 ? o.y : o.z, di = i == 0 ? dir.x : i == 1 ? dir.y : dir.z;
				float lo = (i == 0 ? center.x : i == 1 ? center.y : center.z) - (i == 0 ? half.x : i == 1 ? half.y : half.z);
				float hi = lo + 2 * (i == 0 ? half.x : i == 1 ? half.y : half.z);
				if (Math.Abs(di) < 1e-8f) { if (oi < lo || oi > hi) return null; continue; }
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				tmin = Math.Max(tmin, Math.Min(t1, t2)); tmax = Math.Min(tmax, Math.Max(t1, t2));
				if (tmin > tmax) return null;
			}
			return tmin;
		}
	}

	public class Collision
	{
		public Collider collider { get; internal set; }
		public GameObject gameObject => collider.gameObject;
	}

	public static class Physics
	{
		static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);
		static Dictionary<(Collider, Collider), bool> touching = new Dictionary<(Collider, Collider), bool>();
		static readonly HashSet<(int, int)> ignoredLayers = new HashSet<(int, int)>();   // the layer collision matrix's unticked pairs

		public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
		{
			var pair = (Math.Min(layer1, layer2), Math.Max(layer1, layer2));
			if (ignore) ignoredLayers.Add(pair); else ignoredLayers.Remove(pair);
		}

		static List<Collider> Colliders() => Active<Collider>().Where(c => c.enabled).ToList();

		// the components of the active objects, breadth first from the roots (inactive subtrees skipped)
		static List<T> Active<T>()
		{
			var found = new List<T>();
			var queue = new Queue<GameObject>(World.roots.Where(g => !g.prefab && g.activeSelf));
			while (queue.Count > 0)
			{
				var g = queue.Dequeue();
				foreach (var c in g.components) if (c is T t) found.Add(t);
				foreach (Transform child in g.transform) if (child.gameObject.activeSelf) queue.Enqueue(child.gameObject);
			}
			return found;
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance, int layerMask)
		{
			direction = direction.normalized;
			foreach (var c in Colliders())
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.WorldShape().Ray(origin, direction) is float d && d <= maxDistance) return true;
			return false;
		}

		internal static void Step(float dt)
		{
			foreach (var rb in Active<Rigidbody>())
			{
				if (rb.isKinematic) continue;
				if (rb.useGravity) rb.velocity += gravity * dt;
				rb.transform.position += rb.velocity * dt;
			}
			var colliders = Colliders();
			var shapes = colliders.Select(c => c.WorldShape()).ToArray();
			var bodies = colliders.Select(c => c.attachedRigidbody).ToArray();
			var now = new Dictionary<(Collider, Collider), bool>();
			for (int i = 0; i < colliders.Count; i++)
				for (int j = i + 1; j < colliders.Count; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					if (bodies[i] == bodies[j]) continue;   // same body, or both static: no contact reported, as in Unity
					int la = a.gameObject.layer, lb = b.gameObject.layer;
					if (ignoredLayers.Contains((Math.Min(la, lb), Math.Max(la, lb)))) continue;
					if (!(Shape.Separation(shapes[i], shapes[j]) is Vector3 push)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					now[(a, b)] = trigger;
					if (trigger) continue;
					// a dynamic body stops at a static or kinematic collider; two dynamic bodies push each other apart, the lighter
					// the more (half each at equal mass)
					bool da = bodies[i] != null && !bodies[i].isKinematic, db = bodies[j] != null && !bodies[j].isKinematic;
					float toJ = !da ? 1 : !db ? 0 : bodies[i].mass / (bodies[i].mass + bodies[j].mass);
					if (db) Separate(bodies[j], push * toJ, dt);
					if (da) Separate(bodies[i], -push * (1 - toJ), dt);
				}
			var before = touching;
			touching = now;
			foreach (var pair in now)
				Notify(pair.Key.Item1, pair.Key.Item2, pair.Value, before.ContainsKey(pair.Key) ? "Stay" : "Enter");
			foreach (var pair in before)
				if (!now.ContainsKey(pair.Key) && Live(pair.Key.Item1) && Live(pair.Key.Item2))
					Notify(pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit");
		}

		static bool Live(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

		// out of the surface, no velocity into it, and the sideways velocity slowed by the default material's friction (0.6)
		static void Separate(Rigidbody rb, Vector3 push, float dt)
		{
			if (push.sqrMagnitude < 1e-12f) return;
			rb.transform.position += push;
			Vector3 n = push.normalized; float into = Vector3.Dot(rb.velocity, n);
			if (into < 0) rb.velocity -= n * into;
			Vector3 side = rb.velocity - n * Vector3.Dot(rb.velocity, n);
			float speed = side.magnitude;
			if (speed > 0) rb.velocity -= side * (Math.Min(speed, 0.6f * -gravity.y * dt) / speed);
		}

		static void Notify(Collider a, Collider b, bool trigger, string phase)
		{
			if (trigger)
			{
				Send(a, "OnTrigger" + phase, b);
				Send(b, "OnTrigger" + phase, a);
			}
			else
			{
				Send(a, "OnCollision" + phase, new Collision { collider = b });
				Send(b, "OnCollision" + phase, new Collision { collider = a });
			}
		}

		// to the scripts on the collider's object and on its rigidbody's object
		static void Send(Collider c, string message, object arg)
		{
			if (!Object.Alive(c)) return;
			var targets = new List<GameObject> { c.gameObject };
			var rb = c.attachedRigidbody;
			if (rb != null && rb.gameObject != c.gameObject) targets.Add(rb.gameObject);
			foreach (var g in targets)
				foreach (var m in g.components.OfType<MonoBehaviour>().ToArray())
					if (m.awoken && !m.destroyed) World.Call(m, message, arg, true);
		}
	}
}
