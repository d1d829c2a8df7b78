// Stand-in for Unity's art, sound and rendering types: blank placeholders that hold their values and draw nothing; Camera with orthographic screen math.
using System;
using System.Collections.Generic;
using UnityStandIn;

namespace UnityEngine
{
	public enum FilterMode { Point = 0, Bilinear = 1, Trilinear = 2 }
	public enum TextureWrapMode { Repeat = 0, Clamp = 1, Mirror = 2, MirrorOnce = 3 }
	public enum TextureFormat { Alpha8 = 1, RGB24 = 3, RGBA32 = 4, ARGB32 = 5 }

	public class Texture : Object
	{
		public virtual int width { get; set; } = 1;
		public virtual int height { get; set; } = 1;
		public FilterMode filterMode { get; set; }
		public TextureWrapMode wrapMode { get; set; }
	}

	public class Texture2D : Texture
	{
		Color[] m_Pixels;
		public Texture2D() : this(1, 1) { }
		public Texture2D(int width, int height) { Resize(width, height); }
		public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height) { this.format = format; }
		public TextureFormat format { get; private set; } = TextureFormat.RGBA32;
		public bool Resize(int width, int height) { this.width = width; this.height = height; m_Pixels = new Color[Math.Max(0, width * height)]; return true; }
		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < width && y < height) m_Pixels[y * width + x] = color; }
		/// <summary>
		/// Coordinates outside the texture give Color.clear here, whereas Unity clamps or repeats
		/// them according to wrapMode.
		/// </summary>
		public Color GetPixel(int x, int y) => x >= 0 && y >= 0 && x < width && y < height ? m_Pixels[y * width + x] : Color.clear;
		public void SetPixels(Color[] colors) { Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length)); }
		public Color[] GetPixels() => (Color[])m_Pixels.Clone();
		/// <summary>
		/// Apply does nothing here; in Unity it uploads the pixel changes to the GPU.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		/// <summary>
		/// Each read builds a new 4x4 white texture, where Unity hands back one shared built-in
		/// texture.
		/// </summary>
		public static Texture2D whiteTexture { get { var t = new Texture2D(4, 4); for (int i = 0; i < 16; i++) t.m_Pixels[i] = Color.white; return t; } }
	}

	public sealed class Sprite : Object
	{
		public Sprite() { texture = new Texture2D(); rect = new Rect(0, 0, 1, 1); pivot = new Vector2(0.5f, 0.5f); pixelsPerUnit = 100f; }
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public Rect textureRect => rect;
		public Vector2 pivot { get; private set; }
		public float pixelsPerUnit { get; private set; }
		public Vector4 border { get; private set; }
		public Bounds bounds => new Bounds(new Vector3((rect.width / 2f - pivot.x) / pixelsPerUnit, (rect.height / 2f - pivot.y) / pixelsPerUnit, 0f), new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0f));

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
			new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
	}

	public sealed class AudioClip : Object
	{
		public float length { get; internal set; }
		public int samples { get; internal set; }
		public int channels { get; internal set; } = 1;
		public int frequency { get; internal set; } = 44100;
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
			new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency, length = (float)lengthSamples / frequency };
	}

	public sealed class Shader : Object
	{
		/// <summary>
		/// Any name gives a new Shader here; Unity's Shader.Find returns null when no shader has
		/// that name.
		/// </summary>
		public static Shader Find(string name) => new Shader { name = name };
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
		readonly HashSet<string> m_Keywords = new HashSet<string>();

		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source) { shader = source.shader; m_Props = new Dictionary<string, object>(source.m_Props); m_Keywords = new HashSet<string>(source.m_Keywords); }
		public Material() { }

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get { return Get("_MainTex_ST_Offset", Vector2.zero); } set { m_Props["_MainTex_ST_Offset"] = value; } }
		public Vector2 mainTextureScale { get { return Get("_MainTex_ST_Scale", Vector2.one); } set { m_Props["_MainTex_ST_Scale"] = value; } }

		T Get<T>(string name, T def) => m_Props.TryGetValue(name, out var v) && v is T t ? t : def;
		/// <summary>
		/// True only for names already set on this material, while Unity asks the shader whether it
		/// declares the property.
		/// </summary>
		public bool HasProperty(string name) => m_Props.ContainsKey(name);
		public void SetColor(string name, Color value) { m_Props[name] = value; }
		public Color GetColor(string name) => Get(name, Color.white);
		public void SetFloat(string name, float value) { m_Props[name] = value; }
		public float GetFloat(string name) => Get(name, 0f);
		public void SetInt(string name, int value) { m_Props[name] = value; }
		public int GetInt(string name) => Get(name, 0);
		public void SetVector(string name, Vector4 value) { m_Props[name] = value; }
		public Vector4 GetVector(string name) => Get(name, Vector4.zero);
		public void SetTexture(string name, Texture value) { m_Props[name] = value; }
		public Texture GetTexture(string name) => Get<Texture>(name, null);
		public void EnableKeyword(string keyword) { m_Keywords.Add(keyword); }
		public void DisableKeyword(string keyword) { m_Keywords.Remove(keyword); }
		public bool IsKeywordEnabled(string keyword) => m_Keywords.Contains(keyword);
	}

	public class Font : Object
	{
		public Font() { }
		public Font(string name) { this.name = name; }
		public int fontSize { get; set; } = 16;
	}

	public class Renderer : Component
	{
		Material m_Material;
		public bool enabled { get; set; } = true;
		/// <summary>
		/// Visible here just means enabled and active; Unity sets isVisible only when some camera
		/// renders the object.
		/// </summary>
		public bool isVisible => enabled && gameObject.activeInHierarchy;
		public Material sharedMaterial { get { return m_Material ?? (m_Material = new Material()); } set { m_Material = value; } }
		/// <summary>
		/// The getter returns the shared material itself, so edits reach every renderer sharing it;
		/// Unity's material getter makes a per-renderer copy on first use.
		/// </summary>
		public Material material { get { return sharedMaterial; } set { m_Material = value; } }
		/// <summary>
		/// Only the first material is kept, so a renderer here never holds more than one, unlike
		/// Unity's multi-material renderers.
		/// </summary>
		public Material[] materials { get { return new[] { material }; } set { m_Material = value != null && value.Length > 0 ? value[0] : null; } }
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
		public string sortingLayerName { get; set; } = "Default";
		public int sortingLayerID { get; set; }
		public int sortingOrder { get; set; }
		/// <summary>
		/// A zero-size box at the transform's position, where Unity gives the world bounds of what
		/// the renderer draws.
		/// </summary>
		public Bounds bounds => new Bounds(transform.position, Vector3.zero);
	}

	public enum SpriteDrawMode { Simple = 0, Sliced = 1, Tiled = 2 }

	public sealed class SpriteRenderer : Renderer
	{
		public Sprite sprite { get; set; }
		public Color color { get; set; } = Color.white;
		public bool flipX { get; set; }
		public bool flipY { get; set; }
		public SpriteDrawMode drawMode { get; set; }
		public Vector2 size { get; set; } = Vector2.one;
	}

	public sealed class MeshRenderer : Renderer { }

	public class AudioBehaviour : Behaviour { }

	public sealed class AudioSource : AudioBehaviour
	{
		bool m_Playing;
		float m_StartTime;

		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public float pitch { get; set; } = 1f;
		public bool loop { get; set; }
		public bool mute { get; set; }
		public bool playOnAwake { get; set; } = true;
		public float spatialBlend { get; set; }
		public int priority { get; set; } = 128;
		public float time { get { return m_Playing ? Time.time - m_StartTime : 0f; } set { m_StartTime = Time.time - value; } }
		// A clip that has played to its end (blank clips have no length) no longer plays, unless it loops.
		public bool isPlaying => m_Playing && (loop || (clip != null && Time.time - m_StartTime < clip.length));

		public void Play() { m_Playing = true; m_StartTime = Time.time; }
		/// <summary>
		/// The delay is ignored and playback starts at once; Unity waits that many samples at 44.1
		/// kHz.
		/// </summary>
		public void Play(ulong delay) => Play();
		public void PlayDelayed(float delay) { m_Playing = true; m_StartTime = Time.time + delay; }
		/// <summary>
		/// One-shot and point sounds do nothing here, where Unity plays the clip.
		/// </summary>
		public void PlayOneShot(AudioClip clip) { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void Stop() { m_Playing = false; }
		/// <summary>
		/// Pause and UnPause only flip the flag and keep the start time, so time keeps advancing
		/// while paused; Unity's playback position holds still during a pause.
		/// </summary>
		public void Pause() { m_Playing = false; }
		public void UnPause() { m_Playing = true; }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
	}

	public sealed class AudioListener : AudioBehaviour
	{
		public static float volume { get; set; } = 1f;
		public static bool pause { get; set; }
	}

	public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8 }

	public sealed class AnimationClip : Object
	{
		public float length { get; set; }
		public WrapMode wrapMode { get; set; }
	}

	public sealed class Animation : Behaviour, System.Collections.IEnumerable
	{
		string m_Playing;
		public AnimationClip clip { get; set; }
		public bool playAutomatically { get; set; } = true;
		public WrapMode wrapMode { get; set; }
		/// <summary>
		/// Stays true until Stop, since no clip ever runs out here; Unity's turns false when a
		/// non-looping clip ends.
		/// </summary>
		public bool isPlaying => m_Playing != null;
		public bool IsPlaying(string name) => m_Playing == name;
		public bool Play() { m_Playing = clip != null ? clip.name : ""; return true; }
		public bool Play(string animation) { m_Playing = animation; return true; }
		public void Stop() { m_Playing = null; }
		public void Stop(string name) { if (m_Playing == name) m_Playing = null; }
		public void CrossFade(string animation) { m_Playing = animation; }
		/// <summary>
		/// Enumerates nothing; Unity's Animation yields its AnimationState entries.
		/// </summary>
		public System.Collections.IEnumerator GetEnumerator() { yield break; }
	}

	public enum CameraClearFlags { Skybox = 1, Color = 2, SolidColor = 2, Depth = 3, Nothing = 4 }

	// Screen math is orthographic: orthographicSize is half the view height in world units.
	public sealed class Camera : Behaviour
	{
		public static Camera main
		{
			get
			{
				foreach (var g in Engine.LiveObjects())
					if (g.CompareTag("MainCamera")) { var c = g.GetComponent<Camera>(); if (c != null && c.enabled) return c; }
				return null;
			}
		}
		public static Camera current => main;
		public static Camera[] allCameras => Array.ConvertAll(Object.FindObjectsOfType(typeof(Camera)), o => (Camera)o);
		public static int allCamerasCount => allCameras.Length;

		public bool orthographic { get; set; } = true;
		public float orthographicSize { get; set; } = 5f;
		public float fieldOfView { get; set; } = 60f;
		public float nearClipPlane { get; set; } = 0.3f;
		public float farClipPlane { get; set; } = 1000f;
		public float depth { get; set; }
		public int cullingMask { get; set; } = -1;
		public Color backgroundColor { get; set; } = new Color(0.19f, 0.3f, 0.47f, 0f);
		public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
		public Rect rect { get; set; } = new Rect(0, 0, 1, 1);
		public Rect pixelRect => new Rect(0, 0, pixelWidth, pixelHeight);
		/// <summary>
		/// Always the full screen here; Unity's pixelWidth and pixelHeight shrink with the viewport
		/// rect.
		/// </summary>
		public int pixelWidth => Screen.width;
		public int pixelHeight => Screen.height;
		public float aspect => (float)Screen.width / Screen.height;

		/// <summary>
		/// The orthographic mapping is used even when orthographic is false; Unity projects through
		/// fieldOfView for a perspective camera.
		/// </summary>
		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			var local = new Vector3((p.x * 2f - 1f) * orthographicSize * aspect, (p.y * 2f - 1f) * orthographicSize, p.z);
			return transform.position + transform.rotation * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3((local.x / (orthographicSize * aspect) + 1f) / 2f, (local.y / orthographicSize + 1f) / 2f, local.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) => new Vector3(p.x / Screen.width, p.y / Screen.height, p.z);
		public Vector3 ViewportToScreenPoint(Vector3 p) => new Vector3(p.x * Screen.width, p.y * Screen.height, p.z);
		public Vector3 ScreenToWorldPoint(Vector3 p) => ViewportToWorldPoint(ScreenToViewportPoint(p));
		public Vector3 WorldToScreenPoint(Vector3 p) => ViewportToScreenPoint(WorldToViewportPoint(p));
		public Ray ScreenPointToRay(Vector3 p) => new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
		public Ray ViewportPointToRay(Vector3 p) => new Ray(ViewportToWorldPoint(new Vector3(p.x, p.y, nearClipPlane)), transform.forward);
	}
}
