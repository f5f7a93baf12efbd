// Stand-in for the Unity engine's built-in components and assets (audio, animator, camera, renderers, colliders,
// textures, materials): no renderer, no physics and no sound here, so each keeps the values the code sets and
// reads, and the animator remembers the triggers it was given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class AudioClip : Object { }

	public partial class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool mute { get; set; }
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
	}

	// Animator: remembers the triggers and parameters it was given, in order.
	public partial class Animator : Behaviour
	{
		public readonly List<string> Triggers = new List<string>();
		public float speed { get; set; } = 1f;
		public void SetTrigger(string name) { Triggers.Add(name); }
	}

	public partial class Camera : Behaviour
	{
		public float orthographicSize { get; set; } = 5f;
		// An orthographic camera looking down +z: screen pixels map to world units through orthographicSize.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = orthographicSize * 2f / Screen.height;
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
		}
	}

	public partial class Material : Object
	{
		public Texture mainTexture { get; set; }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
	public partial class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}
	public partial class Texture2D : Texture
	{
		Color[] mPixels;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, false) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			this.width = width;
			this.height = height;
			this.format = format;
			mPixels = new Color[Math.Max(0, width * height)];
		}
		public TextureFormat format { get; private set; }
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < width && y < height) mPixels[y * width + x] = c; }
		public void SetPixels(Color[] colors) { Array.Copy(colors, mPixels, Math.Min(colors.Length, mPixels.Length)); }
		public void Apply() { }
	}
	public partial class Sprite : Object { }
	public partial class Font : Object { }

	public partial class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public string sortingLayerName { get; set; } = "Default";
		public int sortingOrder { get; set; }
	}
	public partial class LineRenderer : Renderer
	{
		readonly List<Vector3> mPositions = new List<Vector3>();
		public void SetVertexCount(int count)
		{
			while (mPositions.Count < count) mPositions.Add(Vector3.zero);
			if (mPositions.Count > count) mPositions.RemoveRange(count, mPositions.Count - count);
		}
		public void SetPosition(int index, Vector3 p) { mPositions[index] = p; }
	}

	public partial class Collider : Component
	{
		public bool enabled { get; set; } = true;
	}
	public partial class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}
	public partial class Collider2D : Behaviour { }
	public partial struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
	}
	public partial struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
	}
	// No physics here: nothing is hit.
	public static partial class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 point) { return null; }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return new RaycastHit2D(); }
	}
}
