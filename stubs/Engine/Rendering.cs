// Stand-in for the game engine's rendering side (UnityEngine: Camera, Renderer, MeshRenderer,
// SpriteRenderer, TrailRenderer, Material, Texture2D, GUIText). Nothing is drawn; the state the game
// sets is kept, and the camera maps between screen, viewport and world as an orthographic one.
using System.Collections.Generic;

namespace UnityEngine
{
	public class Renderer : Behaviour
	{
		Material m_material = new Material();

		public int sortingOrder;

		public Material material { get { return m_material; } set { m_material = value; } }

		internal override void OnCopied() { m_material = m_material.Copy(); }
	}

	public class MeshRenderer : Renderer { }
	public class SpriteRenderer : Renderer { }
	public class TrailRenderer : Renderer { }

	public class Material : Object
	{
		readonly Dictionary<string, Vector2> m_offsets = new Dictionary<string, Vector2>();

		public Vector2 GetTextureOffset(string propertyName)
		{
			Vector2 offset;
			return m_offsets.TryGetValue(propertyName, out offset) ? offset : Vector2.zero;
		}

		public void SetTextureOffset(string propertyName, Vector2 offset) { m_offsets[propertyName] = offset; }

		internal Material Copy()
		{
			Material copy = new Material { name = name };
			foreach (KeyValuePair<string, Vector2> pair in m_offsets)
				copy.m_offsets[pair.Key] = pair.Value;
			return copy;
		}
	}

	public enum TextureFormat
	{
		RGB24
	}

	public class Texture2D : Object
	{
		public readonly int width;
		public readonly int height;

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class GUIText : Behaviour
	{
		public string text;
	}

	/// <summary>An orthographic camera looking along +z; orthographicSize is half the visible height.</summary>
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		/// <summary>The layers it shows, one bit a layer.</summary>
		public int cullingMask = -1;

		/// <summary>The enabled camera tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
					if (c.enabled && c.tag == "MainCamera")
						return c;
				return null;
			}
		}

		float HalfWidth { get { return orthographicSize * Screen.width / Screen.height; } }

		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - 0.5f) * 2f * HalfWidth, c.y + (p.y - 0.5f) * 2f * orthographicSize, c.z + p.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / (2f * HalfWidth) + 0.5f, (p.y - c.y) / (2f * orthographicSize) + 0.5f, p.z - c.z);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			return ViewportToWorldPoint(new Vector3(p.x / Screen.width, p.y / Screen.height, p.z));
		}

		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}

		/// <summary>A ray from the camera's plane through the screen point, straight ahead.</summary>
		public Ray ScreenPointToRay(Vector3 p)
		{
			return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), Vector3.forward);
		}
	}
}
