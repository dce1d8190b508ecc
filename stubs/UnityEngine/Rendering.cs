// Stand-in for Unity's rendering, animation and audio components. Nothing is drawn or played:
// they keep the state the code reads back. Camera maps screen to world (orthographic or perspective);
// TextMesh keeps its text; a Renderer's bounds are a unit box scaled by its transform.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public int cullingMask = -1;
		public float depth;
		public Color backgroundColor = Color.black;
		public Rect rect = new Rect(0, 0, 1, 1);

		public bool isOrthoGraphic { get { return orthographic; } set { orthographic = value; } }
		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
		public float far { get { return farClipPlane; } set { farClipPlane = value; } }
		public float near { get { return nearClipPlane; } set { nearClipPlane = value; } }
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public static Camera main
		{
			get
			{
				foreach (GameObject go in Runtime.AllObjects())
					if (go.tag == "MainCamera" && go.activeInHierarchy)
					{
						Camera c = go.GetComponent<Camera>();
						if (c != null && c.enabled) return c;
					}
				return null;
			}
		}

		public static Camera mainCamera { get { return main; } }

		public static Camera[] allCameras
		{
			get
			{
				List<Camera> list = new List<Camera>();
				foreach (GameObject go in Runtime.AllObjects())
					if (go.activeInHierarchy)
						foreach (Camera c in go.GetComponents<Camera>())
							if (c.enabled) list.Add(c);
				return list.ToArray();
			}
		}

		float HalfHeightAt(float z)
		{
			return orthographic ? orthographicSize : z * (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
		}

		public Vector3 ScreenToWorldPoint(Vector3 p)
		{
			// units a pixel: exact when the camera shows one unit a pixel, so a point maps back to itself
			float scale = 2f * HalfHeightAt(p.z) / Screen.height;
			float u = (p.x - Screen.width * 0.5f) * scale;
			float v = (p.y - Screen.height * 0.5f) * scale;
			Transform t = transform;
			return t.position + t.right * u + t.up * v + t.forward * p.z;
		}

		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			float hh = HalfHeightAt(l.z);
			if (Math.Abs(hh) < 1e-6f) hh = 1e-6f;
			float scale = 2f * hh / Screen.height;
			return new Vector3(l.x / scale + Screen.width * 0.5f, l.y / scale + Screen.height * 0.5f, l.z);
		}

		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 s = WorldToScreenPoint(w);
			return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z);
		}

		public Vector3 ViewportToWorldPoint(Vector3 p)
		{
			return ScreenToWorldPoint(new Vector3(p.x * Screen.width, p.y * Screen.height, p.z));
		}

		public Ray ScreenPointToRay(Vector3 p)
		{
			if (orthographic)
				return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0)), transform.forward);
			Vector3 far = ScreenToWorldPoint(new Vector3(p.x, p.y, 1f));
			return new Ray(transform.position, far - transform.position);
		}
	}

	public class Shader : Object
	{
		/// <summary>
		/// A new shader with the asked name is returned for any name here, whereas Unity gives null
		/// when no shader by that name exists.
		/// </summary>
		public static Shader Find(string name) { Shader s = new Shader(); s.name = name; return s; }
	}

	public class Texture : Object
	{
		public int width, height;
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
		/// <summary>
		/// The data is not decoded and width and height keep their values here, unlike Unity, which
		/// loads the image and resizes the texture.
		/// </summary>
		public void LoadImage(byte[] data) { }
		public void Apply() { }
	}

	public class Material : Object
	{
		public Shader shader;
		public Color color = Color.white;
		public Texture mainTexture;
		public Vector2 mainTextureOffset = Vector2.zero;
		public Vector2 mainTextureScale = Vector2.one;
		public int renderQueue = 2000;
		readonly Dictionary<string, object> props = new Dictionary<string, object>();

		public Material(Shader shader) { this.shader = shader; }
		/// <summary>
		/// Values set through SetFloat, SetColor or SetTexture under other names, and renderQueue,
		/// are not carried over here, unlike Unity's copy of every property.
		/// </summary>
		public Material(Material source)
		{
			shader = source.shader; color = source.color; mainTexture = source.mainTexture;
			mainTextureOffset = source.mainTextureOffset; mainTextureScale = source.mainTextureScale;
			name = source.name;
		}

		public void SetColor(string prop, Color c) { if (prop == "_Color") color = c; props[prop] = c; }
		public Color GetColor(string prop) { object v; return prop == "_Color" ? color : props.TryGetValue(prop, out v) ? (Color)v : Color.white; }
		public void SetFloat(string prop, float f) { props[prop] = f; }
		public float GetFloat(string prop) { object v; return props.TryGetValue(prop, out v) ? (float)v : 0f; }
		public void SetTexture(string prop, Texture t) { if (prop == "_MainTex") mainTexture = t; props[prop] = t; }
		public Texture GetTexture(string prop) { object v; return prop == "_MainTex" ? mainTexture : props.TryGetValue(prop, out v) ? (Texture)v : null; }
		/// <summary>
		/// For any name other than _MainTex, offset and scale are dropped here, unlike Unity, which
		/// keeps them per property.
		/// </summary>
		public void SetTextureOffset(string prop, Vector2 o) { if (prop == "_MainTex") mainTextureOffset = o; }
		public void SetTextureScale(string prop, Vector2 s) { if (prop == "_MainTex") mainTextureScale = s; }
		/// <summary>
		/// True for any name here, unlike Unity, which answers false when the shader lacks the
		/// property.
		/// </summary>
		public bool HasProperty(string prop) { return true; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public bool castShadows, receiveShadows;
		public int lightmapIndex = -1;
		// A renderer in a scene has its material, as Unity's default one.
		Material m_Shared = new Material((Shader)null);
		Material m_Instance;

		public Material sharedMaterial
		{
			get { return m_Shared; }
			set { m_Shared = value; m_Instance = null; }
		}

		// Reading material makes this renderer's own copy, as Unity does.
		public Material material
		{
			get
			{
				if (m_Instance == null)
				{
					m_Instance = m_Shared != null ? new Material(m_Shared) : new Material((Shader)null);
					m_Shared = m_Instance;
				}
				return m_Instance;
			}
			set { m_Shared = m_Instance = value; }
		}

		/// <summary>
		/// Only one material is kept here; a longer array is cut to its first element, unlike
		/// Unity, which keeps them all.
		/// </summary>
		public Material[] sharedMaterials
		{
			get { return new Material[] { sharedMaterial }; }
			set { sharedMaterial = value.Length > 0 ? value[0] : null; }
		}
		public Material[] materials
		{
			get { return new Material[] { material }; }
			set { material = value.Length > 0 ? value[0] : null; }
		}

		public bool isVisible { get { return enabled && gameObject.activeInHierarchy; } }

		public Bounds bounds
		{
			get
			{
				Bounds b = new Bounds(transform.position, Vector3.zero);
				Vector3 s = transform.lossyScale;
				for (int i = 0; i < 8; i++)
					b.Encapsulate(transform.position + transform.rotation * Vector3.Scale(s, new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, ((i >> 2) & 1) - 0.5f)));
				return b;
			}
		}
	}

	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }

	public class Mesh : Object
	{
		public Vector3[] vertices = new Vector3[0];
		public Vector2[] uv = new Vector2[0];
		public Color[] colors = new Color[0];
		public int[] triangles = new int[0];
		public void Clear() { vertices = new Vector3[0]; uv = new Vector2[0]; colors = new Color[0]; triangles = new int[0]; }
		public void RecalculateBounds() { }
		public void RecalculateNormals() { }
	}

	public class MeshFilter : Component
	{
		public Mesh sharedMesh;
		public Mesh mesh { get { if (sharedMesh == null) sharedMesh = new Mesh(); return sharedMesh; } set { sharedMesh = value; } }
	}

	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }

	public class Font : Object { }

	[RequireComponent(typeof(MeshRenderer))]
	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
		public TextAnchor anchor;
		public TextAlignment alignment;
		public float characterSize = 1f;
		public int fontSize;
		public float lineSpacing = 1f;
		public float offsetZ;
		public Font font;
	}

	public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum QueueMode { CompleteOthers = 0, PlayNow = 2 }
	public enum AnimationBlendMode { Blend = 0, Additive = 1 }

	public class AnimationClip : Object
	{
		public float length = 1f;
		public WrapMode wrapMode;
	}

	public class AnimationState
	{
		public string name;
		public AnimationClip clip;
		public float time, speed = 1f, weight;
		public bool enabled;
		public int layer;
		public WrapMode wrapMode;
		public AnimationBlendMode blendMode;
		public float length { get { return clip != null ? clip.length : 0f; } }
		public float normalizedTime { get { return length > 0 ? time / length : 0; } set { time = value * length; } }
		internal AnimationState Copy() { return (AnimationState)MemberwiseClone(); }   // a copy's own clip state
		public void AddMixingTransform(Transform mix) { }
		public void AddMixingTransform(Transform mix, bool recursive) { }
	}

	public class Animation : Behaviour, IEnumerable
	{
		public AnimationClip clip;
		public bool playAutomatically = true;
		public WrapMode wrapMode;
		List<AnimationState> states = new List<AnimationState>();
		string playing;
		float playStart;

		public AnimationState this[string name]
		{
			get { return states.Find(s => s.name == name); }
		}

		public void AddClip(AnimationClip clip, string newName)
		{
			RemoveClip(newName);
			states.Add(new AnimationState { name = newName, clip = clip, wrapMode = clip != null ? clip.wrapMode : WrapMode.Default });
		}
		/// <summary>
		/// first and last are ignored here, so the whole clip is added, unlike Unity, which cuts
		/// those frames out.
		/// </summary>
		public void AddClip(AnimationClip clip, string newName, int first, int last) { AddClip(clip, newName); }
		public void RemoveClip(string name) { states.RemoveAll(s => s.name == name); }
		public int GetClipCount() { return states.Count; }
		public AnimationClip GetClip(string name) { AnimationState s = this[name]; return s != null ? s.clip : null; }

		public bool Play() { return clip != null && Play(clip.name); }
		public bool Play(string name) { return Play(name, PlayMode.StopSameLayer); }
		/// <summary>
		/// mode is ignored and other states stay enabled here, unlike Unity, which stops the others
		/// on the same layer or all of them.
		/// </summary>
		public bool Play(string name, PlayMode mode)
		{
			AnimationState s = this[name];
			if (s == null) return false;
			playing = name;
			playStart = Time.time;
			s.time = 0;
			s.enabled = true;
			return true;
		}
		/// <summary>
		/// No fade happens here: each overload plays the clip at once.
		/// </summary>
		public void CrossFade(string name) { Play(name); }
		public void CrossFade(string name, float fadeLength) { Play(name); }
		public void CrossFade(string name, float fadeLength, PlayMode mode) { Play(name); }
		public AnimationState PlayQueued(string name) { return PlayQueued(name, QueueMode.CompleteOthers); }
		/// <summary>
		/// The clip starts at once here instead of after the others end, and the named state itself
		/// is returned rather than a queued copy as in Unity.
		/// </summary>
		public AnimationState PlayQueued(string name, QueueMode mode) { Play(name); return this[name]; }
		/// <summary>
		/// Only the playing name is cleared here: states keep their time and stay enabled, unlike
		/// Unity, which stops and rewinds them.
		/// </summary>
		public void Stop() { playing = null; }
		public void Stop(string name) { if (playing == name) playing = null; }
		public void Rewind() { foreach (AnimationState s in states) s.time = 0; }
		public void Rewind(string name) { AnimationState s = this[name]; if (s != null) s.time = 0; }
		public void Sample() { }
		// A clip that does not loop ends after its length of game time.
		bool Ended
		{
			get
			{
				AnimationState s = this[playing];
				WrapMode mode = s != null && s.wrapMode != WrapMode.Default ? s.wrapMode : wrapMode;
				return s != null && mode != WrapMode.Loop && mode != WrapMode.PingPong && mode != WrapMode.ClampForever
					&& Time.time - playStart >= s.length / (s.speed > 0 ? s.speed : 1f);
			}
		}
		public bool isPlaying { get { return playing != null && !Ended; } }
		public bool IsPlaying(string name) { return playing == name && !Ended; }
		public IEnumerator GetEnumerator() { return states.ToArray().GetEnumerator(); }
	}

	public class AudioClip : Object
	{
		/// <summary>
		/// Every clip reports one second here, not its real length as in Unity.
		/// </summary>
		public float length { get { return 1f; } }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;
		public float pitch = 1f;
		public bool loop, mute, playOnAwake;
		public float minDistance = 1f, maxDistance = 500f;
		public float panLevel = 1f;
		public AudioRolloffMode rolloffMode;
		public bool isPlaying;
		/// <summary>
		/// isPlaying stays true until Stop or Pause, even for a clip that does not loop, unlike
		/// Unity, where it turns false when the clip ends.
		/// </summary>
		public void Play() { isPlaying = clip != null; }
		public void Stop() { isPlaying = false; }
		public void Pause() { isPlaying = false; }
		public void PlayOneShot(AudioClip c) { }
		public void PlayOneShot(AudioClip c, float volumeScale) { }
	}

	public enum AudioRolloffMode { Logarithmic, Linear, Custom }

	public class AudioListener : Behaviour
	{
		public static float volume = 1f;
		public static bool pause;
	}

	public enum LightType { Spot, Directional, Point }

	public class Light : Behaviour
	{
		public Color color = Color.white;
		public float intensity = 1f;
		public float range = 10f;
		public LightType type;
	}

	public static class RenderSettings
	{
		public static Material skybox;
		public static Color ambientLight = Color.gray;
		public static bool fog;
		public static Color fogColor = Color.gray;
	}

	public class GUISkin : Object { }

	public class LightmapData
	{
		public Texture2D lightmapFar, lightmapNear;
	}

	public static class LightmapSettings
	{
		public static LightmapData[] lightmaps = new LightmapData[0];
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
		public bool enabled = true;
		public float minSize, maxSize, minEnergy, maxEnergy, minEmission, maxEmission;
		public int particleCount;
		public void ClearParticles() { particleCount = 0; }
		/// <summary>
		/// One particle is added here, whereas Unity emits a random number between minEmission and
		/// maxEmission.
		/// </summary>
		public void Emit() { particleCount++; }
		public void Emit(int count) { particleCount += count; }
	}
}
