// Stand-in for Unity's rendering (renderers, materials, sprites, textures, animator, particles, camera) as plain state:
// nothing is drawn, the values are kept for the scripts that read them.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Texture2D : Object
	{
		public int width { get; private set; }
		public int height { get; private set; }
		public Texture2D(int width, int height) { this.width = width; this.height = height; }

		/// <summary>Reads the size from PNG or JPEG bytes; the pixels are not kept.</summary>
		public bool LoadImage(byte[] data)
		{
			if (data == null || data.Length < 24) return false;
			if (data[0] == 0x89 && data[1] == 'P') { width = BigEndian(data, 16); height = BigEndian(data, 20); return true; }
			for (int i = 2; data[0] == 0xFF && data[1] == 0xD8 && i + 9 < data.Length;)
			{
				if (data[i] != 0xFF) return false;
				int marker = data[i + 1], length = data[i + 2] << 8 | data[i + 3];
				if (marker >= 0xC0 && marker <= 0xC2) { height = data[i + 5] << 8 | data[i + 6]; width = data[i + 7] << 8 | data[i + 8]; return true; }
				i += 2 + length;
			}
			return false;
		}
		static int BigEndian(byte[] d, int i) => d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3];
	}

	public class Sprite : Object
	{
		public Rect rect { get; private set; }
		/// <summary>
		/// The texture and pivot are ignored in this stub; Unity's sprite keeps both, and only the
		/// rect is kept here.
		/// </summary>
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { rect = rect };
	}

	public class Shader : Object
	{
		/// <summary>
		/// This stub always returns a new shader with the given name, unlike Unity, which returns
		/// null when no shader of that name exists.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		public Shader shader;
		[SerializeField] Dictionary<string, Color> colors = new Dictionary<string, Color>();
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; colors = new Dictionary<string, Color>(source.colors); name = source.name; }
		Material() { }
		public Color color { get => GetColor("_Color"); set => SetColor("_Color", value); }
		public void SetColor(string property, Color value) => colors[property] = value;
		public Color GetColor(string property) => colors.TryGetValue(property, out var c) ? c : Color.white;
	}

	public class Renderer : Component
	{
		[SerializeField] Material shared;
		bool own;
		/// <summary>This renderer's own material (a copy of the shared one, made on first use, as in Unity).</summary>
		public Material material
		{
			get { if (!own) { shared = shared != null ? new Material(shared) : new Material((Shader)null); own = true; } return shared; }
			set { shared = value; own = true; }
		}
		public Material[] materials => new[] { material };
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}
	public class TrailRenderer : Renderer
	{
		public float time = 5, startWidth = 1;
		public bool emitting = true;
		public void Clear() { }
	}

	public class ParticleSystem : Component
	{
		/// <summary>
		/// Play and Stop do nothing in this stub, whereas Unity starts and stops the particle
		/// emission.
		/// </summary>
		public void Play() { }
		public void Stop() { }
	}

	/// <summary>Keeps the parameters the scripts set.</summary>
	public class Animator : Behaviour
	{
		readonly Dictionary<string, float> parameters = new Dictionary<string, float>();
		public void SetFloat(string name, float value) => parameters[name] = value;
		public void SetInteger(string name, int value) => parameters[name] = value;
	}

	/// <summary>A perspective camera looking along its forward axis.</summary>
	public class Camera : Behaviour
	{
		public float fieldOfView = 60;
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			float f = Screen.height / 2f / MathF.Tan(fieldOfView * Mathf.Deg2Rad / 2), z = Math.Abs(l.z) < 1e-5f ? 1e-5f : l.z;
			return new Vector3(Screen.width / 2f + l.x * f / z, Screen.height / 2f + l.y * f / z, l.z);
		}
	}

	public static class Handheld
	{
		public static void Vibrate() => Debug.Log("[vibrate]");
	}
}
