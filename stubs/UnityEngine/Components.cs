// Stand-in for the Unity engine's built-in components and assets (audio, animator, camera, renderers, colliders,
// textures, materials): no renderer, no physics and no sound here, so each keeps the values the code sets and
// reads, and the animator remembers the triggers it was given.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public partial class AudioClip : Object
	{
		public float length { get; set; }
		public int samples { get; set; }
		public int channels { get; set; } = 1;
		public int frequency { get; set; } = 44100;
	}

	public partial class AudioSource : Behaviour
	{
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool mute { get; set; }
		public bool loop { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float time { get; set; }
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = clip != null; }
		public void Play(ulong delay) { Play(); }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
	}
	public partial class AudioListener : Behaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public partial class RuntimeAnimatorController : Object { }
	public partial struct AnimatorStateInfo
	{
		public float normalizedTime { get; set; }
		public float length { get; set; }
		public bool IsName(string name) { return false; }
	}
	// Animator: remembers the triggers and parameters it was given, in order.
	public partial class Animator : Behaviour
	{
		public readonly List<string> Triggers = new List<string>();
		readonly Dictionary<string, object> mParameters = new Dictionary<string, object>();
		public float speed { get; set; } = 1f;
		public RuntimeAnimatorController runtimeAnimatorController { get; set; }
		public void SetTrigger(string name) { Triggers.Add(name); }
		public void ResetTrigger(string name) { Triggers.Remove(name); }
		public void SetBool(string name, bool value) { mParameters[name] = value; }
		public bool GetBool(string name) { return mParameters.TryGetValue(name, out object v) && (bool)v; }
		public void SetInteger(string name, int value) { mParameters[name] = value; }
		public int GetInteger(string name) { return mParameters.TryGetValue(name, out object v) ? (int)v : 0; }
		public void SetFloat(string name, float value) { mParameters[name] = value; }
		public float GetFloat(string name) { return mParameters.TryGetValue(name, out object v) ? (float)v : 0f; }
		public void Play(string state) { Triggers.Add(state); }
		public void Play(string state, int layer) { Triggers.Add(state); }
		public void Play(string state, int layer, float normalizedTime) { Triggers.Add(state); }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) { return new AnimatorStateInfo { normalizedTime = 1f }; }
	}
	public partial class AnimationClip : Object { public float length { get; set; } }
	public partial class Animation : Behaviour
	{
		public AnimationClip clip { get; set; }
		public bool isPlaying { get; private set; }
		public bool Play() { isPlaying = false; return true; }
		public bool Play(string name) { isPlaying = false; return true; }
		public void Stop() { isPlaying = false; }
		public void Stop(string name) { isPlaying = false; }
		public bool IsPlaying(string name) { return false; }
	}

	public enum CameraClearFlags { Skybox = 1, SolidColor = 2, Depth = 3, Nothing = 4 }
	public partial class Camera : Behaviour
	{
		public static Camera main { get { return FindObjectOfType<Camera>(); } }
		public float orthographicSize { get; set; } = 5f;
		public bool orthographic { get; set; } = true;
		public float fieldOfView { get; set; } = 60f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; }
		public CameraClearFlags clearFlags { get; set; }
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		// An orthographic camera looking down +z: screen pixels map to world units through orthographicSize.
		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			float unit = orthographicSize * 2f / Screen.height;
			Vector3 c = transform.position;
			return new Vector3(c.x + (p.x - Screen.width / 2f) * unit, c.y + (p.y - Screen.height / 2f) * unit, c.z + p.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			float unit = orthographicSize * 2f / Screen.height;
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / unit + Screen.width / 2f, (p.y - c.y) / unit + Screen.height / 2f, p.z - c.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 p) { return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z)); }
		public Ray ScreenPointToRay(Vector3 p) { return new Ray(ScreenToWorldPoint(p), Vector3.forward); }
	}
	public partial struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction; }
	}

	public partial class Shader : Object
	{
		public static Shader Find(string name) { return new Shader { name = name }; }
	}
	public partial class Material : Object
	{
		readonly Dictionary<string, object> mValues = new Dictionary<string, object>();
		public Material() { }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; mainTexture = source.mainTexture; color = source.color; }
		public Shader shader { get; set; }
		public Texture mainTexture { get; set; }
		public Color color { get; set; } = Color.white;
		public int renderQueue { get; set; }
		public void SetColor(string name, Color c) { mValues[name] = c; }
		public Color GetColor(string name) { return mValues.TryGetValue(name, out object v) ? (Color)v : Color.white; }
		public void SetFloat(string name, float f) { mValues[name] = f; }
		public float GetFloat(string name) { return mValues.TryGetValue(name, out object v) ? (float)v : 0f; }
		public void SetTexture(string name, Texture t) { mValues[name] = t; }
		public Texture GetTexture(string name) { return mValues.TryGetValue(name, out object v) ? (Texture)v : null; }
		public bool HasProperty(string name) { return true; }
	}

	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7 }
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureWrapMode { Repeat, Clamp }
	public partial class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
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
		public Color GetPixel(int x, int y) { return x >= 0 && y >= 0 && x < width && y < height ? mPixels[y * width + x] : Color.clear; }
		public void SetPixels(Color[] colors) { Array.Copy(colors, mPixels, Math.Min(colors.Length, mPixels.Length)); }
		public Color[] GetPixels() { return (Color[])mPixels.Clone(); }
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public bool LoadImage(byte[] data) { return data != null && data.Length > 0; }
		public byte[] EncodeToPNG() { return new byte[0]; }
		public void Resize(int w, int h) { width = w; height = h; mPixels = new Color[w * h]; }
	}
	public partial class RenderTexture : Texture { }
	public partial class Sprite : Object
	{
		public Texture2D texture { get; set; }
		public Rect rect { get; set; }
		public Vector2 pivot { get; set; }
		public Bounds bounds { get; set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = texture, rect = rect, pivot = pivot, name = texture == null ? "" : texture.name };
		}
	}
	public partial class Font : Object { }

	public partial class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material material { get; set; } = new Material();
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials { get { return new[] { material }; } set { material = value.Length > 0 ? value[0] : null; } }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		public int sortingOrder { get; set; }
		public bool isVisible { get { return enabled; } }
		public Bounds bounds { get; set; }
	}
	public partial class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
	}
	public partial class MeshRenderer : Renderer { }
	public partial class ParticleRenderer : Renderer { }
	public partial class LineRenderer : Renderer
	{
		readonly List<Vector3> mPositions = new List<Vector3>();
		public int positionCount { get { return mPositions.Count; } set { SetVertexCount(value); } }
		public void SetVertexCount(int count)
		{
			while (mPositions.Count < count) mPositions.Add(Vector3.zero);
			if (mPositions.Count > count) mPositions.RemoveRange(count, mPositions.Count - count);
		}
		public void SetPosition(int index, Vector3 p) { mPositions[index] = p; }
		public Vector3 GetPosition(int index) { return mPositions[index]; }
		public void SetWidth(float start, float end) { }
		public void SetColors(Color start, Color end) { }
		public bool useWorldSpace { get; set; } = true;
	}
	public partial class ParticleSystem : Component
	{
		public bool isPlaying { get; private set; }
		public void Play() { isPlaying = true; }
		public void Stop() { isPlaying = false; }
		public void Clear() { }
	}

	public partial class Collider : Component
	{
		public bool enabled { get; set; } = true;
		public bool isTrigger { get; set; }
		public Bounds bounds { get; set; }
	}
	public partial class BoxCollider : Collider
	{
		public Vector3 center { get; set; }
		public Vector3 size { get; set; } = Vector3.one;
	}
	public partial class SphereCollider : Collider { public float radius { get; set; } = 0.5f; public Vector3 center { get; set; } }
	public partial class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public Vector2 offset { get; set; }
		public bool OverlapPoint(Vector2 p) { return false; }
	}
	public partial class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = Vector2.one; }
	public partial class CircleCollider2D : Collider2D { public float radius { get; set; } = 0.5f; }
	public enum ForceMode2D { Force, Impulse }
	public partial class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float gravityScale { get; set; } = 1f;
		public bool isKinematic { get; set; }
		public void AddForce(Vector2 f) { }
		public void AddForce(Vector2 f, ForceMode2D mode) { }
	}
	public partial struct RaycastHit
	{
		public Collider collider { get; set; }
		public Vector3 point { get; set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}
	public partial struct RaycastHit2D
	{
		public Collider2D collider { get; set; }
		public Vector2 point { get; set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public static implicit operator bool(RaycastHit2D h) { return h.collider != null; }
	}
	// No physics here: nothing is hit.
	public static partial class Physics2D
	{
		public static Collider2D OverlapPoint(Vector2 point) { return null; }
		public static Collider2D OverlapPoint(Vector2 point, int layerMask) { return null; }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction) { return new RaycastHit2D(); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) { return new RaycastHit2D(); }
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask) { return new RaycastHit2D(); }
	}
	public static partial class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit) { hit = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { hit = new RaycastHit(); return false; }
	}
	public partial class Light : Behaviour { public Color color { get; set; } public float intensity { get; set; } = 1f; }
	public partial class CanvasGroup : Behaviour { public float alpha { get; set; } = 1f; }
}
