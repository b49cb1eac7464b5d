// Stand-in for the Unity engine: renderers, materials and textures (values only, nothing is drawn),
// camera geometry, bodies and colliders (no simulation: the start delivers collisions), audio
// (no sound) and the Animator (states that end after a fixed time).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// Components here hold the values that scripts set, and nothing is drawn, played or simulated.
	/// Materials keep named properties, and the camera maps points with plain trigonometry.
	/// Physics.Raycast can only hit box colliders. Sounds and animator states end after fixed
	/// times.
	/// </summary>
	public class Shader : Object
	{
		/// <summary>
		/// Any name gives a new shader, whereas Unity's Shader.Find returns null for a shader it
		/// cannot find.
		/// </summary>
		public static Shader Find(string name) { return new Shader { name = name }; }
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> m_Props = new Dictionary<string, object>();
		public Shader shader;
		public Material() { shader = new Shader { name = "Standard" }; }
		public Material(Shader s) { shader = s; }
		public Material(Material m) { shader = m.shader; m_Props = new Dictionary<string, object>(m.m_Props); }
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		/// <summary>
		/// Kept apart from the "_MainTex" property, so SetTexture("_MainTex", t) does not change
		/// it, unlike Unity, where both name the same texture.
		/// </summary>
		public Texture mainTexture { get; set; }
		public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }
		public void SetColor(string n, Color c) { m_Props[n] = c; }
		public Color GetColor(string n) { object v; return m_Props.TryGetValue(n, out v) ? (Color)v : Color.white; }
		public void SetFloat(string n, float f) { m_Props[n] = f; }
		public float GetFloat(string n) { object v; return m_Props.TryGetValue(n, out v) ? (float)v : 0f; }
		public void SetTexture(string n, Texture t) { m_Props["tex" + n] = t; }
		public void SetTextureOffset(string n, Vector2 o) { m_Props["offset" + n] = o; }
		public Vector2 GetTextureOffset(string n) { object v; return m_Props.TryGetValue("offset" + n, out v) ? (Vector2)v : Vector2.zero; }
	}

	public class Texture : Object
	{
		public int width { get; protected set; }
		public int height { get; protected set; }
	}
	public class Texture2D : Texture
	{
		public Texture2D(int w, int h) { width = w; height = h; }
		public Texture2D() : this(4, 4) { }
		/// <summary>
		/// Decodes nothing and keeps the size, unlike Unity, which resizes the texture to the
		/// image; it fails only on null.
		/// </summary>
		public bool LoadImage(byte[] data) { return data != null; }
		public void Apply() { }
	}
	public class RenderTexture : Texture { }

	public class Sprite : Object
	{
		public Texture2D texture { get; private set; }
		public Rect rect { get; private set; }
		public static Sprite Create(Texture2D tex, Rect rect, Vector2 pivot)
		{
			return new Sprite { texture = tex, rect = rect, name = tex == null ? "" : tex.name };
		}
		public static Sprite Create(Texture2D tex, Rect rect, Vector2 pivot, float pixelsPerUnit) { return Create(tex, rect, pivot); }
	}

	public class Mesh : Object { }
	public class MeshFilter : Component { public Mesh mesh, sharedMesh; }

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] m_Materials;
		/// <summary>
		/// Gives the renderer's own array entry, which sharedMaterial also returns, while Unity
		/// hands out a copy on first access so that changes stay on this renderer.
		/// </summary>
		public Material material { get { return materials[0]; } set { m_Materials = new[] { value }; } }
		public Material sharedMaterial { get { return material; } set { material = value; } }
		public Material[] materials
		{
			get { if (m_Materials == null || m_Materials.Length == 0) m_Materials = new[] { new Material() }; return m_Materials; }
			set { m_Materials = value; }
		}
		public Material[] sharedMaterials { get { return materials; } set { materials = value; } }
		public int sortingOrder { get; set; }
	}
	public class MeshRenderer : Renderer { }
	public class SkinnedMeshRenderer : Renderer { public Mesh sharedMesh; }

	public struct Matrix4x4
	{
		float[] m;
		public float this[int row, int column]
		{
			// A matrix left at its default reads as identity here; in Unity a default Matrix4x4 is
			// all zeros.
			get { return m == null ? (row == column ? 1f : 0f) : m[row * 4 + column]; }
			set { if (m == null) m = Identity(); m[row * 4 + column] = value; }
		}
		static float[] Identity() { return new float[] { 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1, 0, 0, 0, 0, 1 }; }
		public static Matrix4x4 identity { get { return new Matrix4x4 { m = Identity() }; } }
		public static Matrix4x4 TRS(Vector3 pos, Quaternion q, Vector3 s)
		{
			Vector3[] axes = { q * Vector3.right, q * Vector3.up, q * Vector3.forward };
			Matrix4x4 r = identity;
			for (int c = 0; c < 3; c++)
				for (int row = 0; row < 3; row++) r[row, c] = axes[c][row] * s[c];
			for (int row = 0; row < 3; row++) r[row, 3] = pos[row];
			return r;
		}
		public Vector3 MultiplyPoint3x4(Vector3 p)
		{
			Vector3 v = MultiplyVector(p);
			return new Vector3(v.x + this[0, 3], v.y + this[1, 3], v.z + this[2, 3]);
		}
		/// <summary>
		/// Same as MultiplyPoint3x4, with no divide by the fourth row, which Unity's MultiplyPoint
		/// does for projections.
		/// </summary>
		public Vector3 MultiplyPoint(Vector3 p) { return MultiplyPoint3x4(p); }
		public Vector3 MultiplyVector(Vector3 v)
		{
			Vector3 r = Vector3.zero;
			for (int row = 0; row < 3; row++) r[row] = this[row, 0] * v.x + this[row, 1] * v.y + this[row, 2] * v.z;
			return r;
		}
	}

	public struct Ray
	{
		public Vector3 origin;
		Vector3 m_Dir;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; m_Dir = direction.normalized; }
		public Vector3 direction { get { return m_Dir; } set { m_Dir = value.normalized; } }
		public Vector3 GetPoint(float d) { return origin + m_Dir * d; }
	}

	public struct RaycastHit
	{
		public Vector3 point, normal;
		public float distance;
		public Collider collider { get; internal set; }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
		public Rigidbody rigidbody { get { return collider == null ? null : collider.GetComponent<Rigidbody>(); } }
	}

	public class Camera : Behaviour
	{
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f, farClipPlane = 1000f;
		public bool orthographic;
		public float orthographicSize = 5f;
		public float depth;
		public int cullingMask = -1;
		public Color backgroundColor;
		public static Camera main
		{
			get
			{
				GameObject go = GameObject.FindGameObjectWithTag("MainCamera");
				return go == null ? null : go.GetComponent<Camera>();
			}
		}
		public Ray ScreenPointToRay(Vector3 p)
		{
			float aspect = (float)Screen.width / Screen.height;
			float nx = p.x / Screen.width * 2f - 1f, ny = p.y / Screen.height * 2f - 1f;
			Transform t = transform;
			if (orthographic)
				return new Ray(t.position + t.right * (nx * orthographicSize * aspect) + t.up * (ny * orthographicSize), t.forward);
			float th = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
			Vector3 dir = t.forward + t.right * (nx * th * aspect) + t.up * (ny * th);
			return new Ray(t.position, dir);
		}
		public Vector3 WorldToScreenPoint(Vector3 w)
		{
			Vector3 l = Quaternion.Inverse(transform.rotation) * (w - transform.position);
			float aspect = (float)Screen.width / Screen.height;
			float th = (float)Math.Tan(fieldOfView * Mathf.Deg2Rad / 2f);
			float nx = orthographic ? l.x / (orthographicSize * aspect) : l.x / (l.z * th * aspect);
			float ny = orthographic ? l.y / orthographicSize : l.y / (l.z * th);
			return new Vector3((nx + 1f) / 2f * Screen.width, (ny + 1f) / 2f * Screen.height, l.z);
		}
		/// <summary>
		/// p.z is used as a distance along the normalized ray, so for a perspective camera, points
		/// off the screen centre end up nearer than in Unity, which takes p.z as depth along the
		/// camera's forward axis.
		/// </summary>
		public Vector3 ScreenToWorldPoint(Vector3 p) { return ScreenPointToRay(p).GetPoint(p.z); }
	}

	public class Light : Behaviour { public Color color; public float intensity = 1f; }

	public enum ForceMode { Force = 0, Impulse = 1, VelocityChange = 2, Acceleration = 5 }
	public enum RigidbodyConstraints { None = 0, FreezeAll = 126 }
	public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic }

	/// <summary>A body keeps what the scripts set; there is no simulation.</summary>
	public class Rigidbody : Component
	{
		public Vector3 velocity, angularVelocity;
		public float mass = 1f, drag, angularDrag = 0.05f, maxAngularVelocity = 7f;
		public bool useGravity = true, isKinematic, detectCollisions = true, freezeRotation;
		public RigidbodyConstraints constraints;
		public CollisionDetectionMode collisionDetectionMode;
		public Vector3 centerOfMass;
		bool m_Sleeping;
		public Vector3 position { get { return transform.position; } set { transform.position = value; } }
		public Quaternion rotation { get { return transform.rotation; } set { transform.rotation = value; } }
		public void AddForce(Vector3 f) { AddForce(f, ForceMode.Force); }
		public void AddForce(float x, float y, float z) { AddForce(new Vector3(x, y, z), ForceMode.Force); }
		public void AddForce(Vector3 f, ForceMode mode)
		{
			// Acceleration falls into the Force branch and so is divided by mass, whereas Unity's
			// Acceleration ignores mass; velocity also changes at once rather than in the next
			// physics step.
			velocity += mode == ForceMode.Impulse || mode == ForceMode.VelocityChange ? f / (mode == ForceMode.Impulse ? mass : 1f) : f * Time.fixedDeltaTime / mass;
			m_Sleeping = false;
		}
		public void AddTorque(Vector3 t) { AddTorque(t, ForceMode.Force); }
		public void AddTorque(Vector3 t, ForceMode mode) { angularVelocity += t; }
		public void MovePosition(Vector3 p) { transform.position = p; }
		public void MoveRotation(Quaternion q) { transform.rotation = q; }
		public void Sleep() { m_Sleeping = true; velocity = angularVelocity = Vector3.zero; }
		public void WakeUp() { m_Sleeping = false; }
		public bool IsSleeping() { return m_Sleeping; }
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public PhysicMaterial material, sharedMaterial;
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
		public virtual bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			// Only BoxCollider overrides this, so sphere, capsule and mesh colliders are never
			// hit, unlike in Unity.
			hitInfo = default(RaycastHit);
			return false;
		}
	}
	public class PhysicMaterial : Object { public float bounciness, dynamicFriction, staticFriction; }

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		/// <summary>Ray against the box, in the box's own space.</summary>
		public override bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			hitInfo = default(RaycastHit);
			if (!enabled || ray.direction.sqrMagnitude == 0f) return false;
			Transform t = transform;
			Vector3 o = t.InverseTransformPoint(ray.origin) - center;
			Vector3 d = t.InverseTransformPoint(ray.origin + ray.direction) - center - o;
			float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
			for (int i = 0; i < 3; i++)
			{
				float half = size[i] / 2f;
				if (Math.Abs(d[i]) < 1e-9f) { if (o[i] < -half || o[i] > half) return false; continue; }
				float t1 = (-half - o[i]) / d[i], t2 = (half - o[i]) / d[i];
				tmin = Math.Max(tmin, Math.Min(t1, t2));
				tmax = Math.Min(tmax, Math.Max(t1, t2));
			}
			if (tmax < Math.Max(tmin, 0f)) return false;
			float hitT = tmin >= 0f ? tmin : tmax;
			Vector3 world = t.TransformPoint(o + d * hitT + center);
			float dist = Vector3.Distance(ray.origin, world);
			if (dist > maxDistance) return false;
			// The normal is the reversed ray direction, not the face normal that Unity reports.
			hitInfo = new RaycastHit { point = world, distance = dist, collider = this, normal = -ray.direction };
			return true;
		}
	}
	public class SphereCollider : Collider { public Vector3 center; public float radius = 0.5f; }
	public class CapsuleCollider : Collider { public Vector3 center; public float radius = 0.5f, height = 2f; public int direction = 1; }
	public class MeshCollider : Collider { public Mesh sharedMesh; public bool convex; }

	public class Collision
	{
		readonly GameObject m_Other;
		internal Collision(GameObject other) { m_Other = other; }
		public GameObject gameObject { get { return m_Other; } }
		public Transform transform { get { return m_Other.transform; } }
		public Collider collider { get { return m_Other.GetComponent<Collider>(); } }
		public Rigidbody rigidbody { get { return m_Other.GetComponent<Rigidbody>(); } }
		public Vector3 relativeVelocity { get { return Vector3.zero; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		public const int DefaultRaycastLayers = -5;
		public static bool Raycast(Ray ray, out RaycastHit hitInfo) { return Raycast(ray, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance) { return Raycast(ray, out hitInfo, maxDistance, DefaultRaycastLayers); }
		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = default(RaycastHit);
			bool found = false;
			foreach (GameObject go in Engine.SceneObjects())
			{
				if (!go.activeInHierarchy || (layerMask & (1 << go.layer)) == 0) continue;
				foreach (Collider c in go.GetComponents<Collider>())
				{
					RaycastHit h;
					if (c.Raycast(ray, out h, maxDistance) && (!found || h.distance < hitInfo.distance)) { hitInfo = h; found = true; }
				}
			}
			return found;
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance);
		}
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask);
		}
		public static void IgnoreLayerCollision(int a, int b, bool ignore) { }
	}

	public static class LayerMask
	{
		/// <summary>
		/// Only two names are known and any other gives 0, whereas Unity returns -1 for a layer
		/// name it does not have.
		/// </summary>
		public static int NameToLayer(string n) { return n == "UI" ? 5 : n == "Battle" ? 8 : 0; }
		public static int GetMask(params string[] names) { int m = 0; foreach (string n in names) m |= 1 << NameToLayer(n); return m; }
	}

	//------------------------------------------------------------ audio: nothing is heard
	public class AudioClip : Object
	{
		public float length = 1f;
		public bool LoadAudioData() { return true; }
		public AudioDataLoadState loadState { get { return AudioDataLoadState.Loaded; } }
	}
	public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

	/// <summary>Plays nothing: keeps clip, volume and whether it plays; a clip not looped ends after its length.</summary>
	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f, time;
		public bool loop, mute, playOnAwake = true, ignoreListenerVolume;
		float m_End = -1f;
		public bool isPlaying { get { return m_End >= 0f && (loop || Time.time < m_End); } }
		public void Play() { m_End = Time.time + (clip == null ? 0f : clip.length); }
		public void Stop() { m_End = -1f; }
		/// <summary>
		/// Pause forgets the position, so UnPause plays the whole clip again, unlike Unity, which
		/// resumes.
		/// </summary>
		public void Pause() { m_End = -1f; }
		public void UnPause() { Play(); }
		public void PlayOneShot(AudioClip c) { PlayOneShot(c, 1f); }
		public void PlayOneShot(AudioClip c, float volumeScale) { LastOneShot = c; }
		/// <summary>The last clip sent through PlayOneShot (what would have been heard).</summary>
		public AudioClip LastOneShot { get; private set; }
	}
	public class AudioListener : Behaviour { public static float volume = 1f; }

	//------------------------------------------------------------ animation
	public class RuntimeAnimatorController : Object { public AnimationClip[] animationClips = new AnimationClip[0]; }
	public class AnimationClip : Object { public float length = 1f; }
	public class Avatar : Object { }

	public struct AnimatorStateInfo
	{
		internal int m_Hash;
		internal float m_Time;
		public float normalizedTime { get { return m_Time; } }
		public float length { get { return Animator.StateLength; } }
		public int shortNameHash { get { return m_Hash; } }
		public int fullPathHash { get { return m_Hash; } }
		public bool IsName(string name) { return Animator.StringToHash(name) == m_Hash || Animator.StringToHash(Short(name)) == m_Hash; }
		static string Short(string n) { int i = n.LastIndexOf('.'); return i < 0 ? n : n.Substring(i + 1); }
		public bool loop { get { return false; } }
	}

	/// <summary>States by name; a state's normalizedTime reaches 1 after StateLength seconds of
	/// its time, which runs with the game time times speed, or by Update(dt) when a script drives it.</summary>
	public class Animator : Behaviour
	{
		public const float StateLength = 0.5f;
		public RuntimeAnimatorController runtimeAnimatorController;
		public Avatar avatar;
		public bool applyRootMotion;
		public AnimatorCullingMode cullingMode;
		public AnimatorUpdateMode updateMode;
		float m_Speed = 1f;
		string m_State = "Idle";
		float m_StateTime;
		[NonSerialized] float m_Synced = Time.time;
		readonly Dictionary<string, object> m_Params = new Dictionary<string, object>();

		public static int StringToHash(string name) { int h = 17; foreach (char c in name) h = h * 31 + c; return h; }

		void Sync()
		{
			float now = updateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledTime : Time.time;
			if (enabled) m_StateTime += (now - m_Synced) * m_Speed;
			m_Synced = now;
		}
		public float speed { get { return m_Speed; } set { Sync(); m_Speed = value; } }

		/// <summary>The state now playing (for the start and tests).</summary>
		public string CurrentState { get { return m_State; } }
		public void Play(string state) { Play(state, -1, 0f); }
		public void Play(string state, int layer) { Play(state, layer, 0f); }
		public void Play(string state, int layer, float normalizedTime)
		{
			Sync();
			int dot = state.LastIndexOf('.');
			m_State = dot < 0 ? state : state.Substring(dot + 1);
			m_StateTime = normalizedTime * StateLength;
		}
		public void CrossFade(string state, float t) { Play(state); }
		/// <summary>
		/// Also plays a state named like the trigger, whereas Unity only sets the parameter and
		/// leaves the change to the controller's transitions.
		/// </summary>
		public void SetTrigger(string name) { m_Params[name] = true; Play(name); }
		public void SetTrigger(int id) { }
		public void ResetTrigger(string name) { m_Params.Remove(name); }
		public void SetBool(string name, bool v) { m_Params[name] = v; }
		public bool GetBool(string name) { object v; return m_Params.TryGetValue(name, out v) && (bool)v; }
		public void SetInteger(string name, int v) { m_Params[name] = v; }
		public int GetInteger(string name) { object v; return m_Params.TryGetValue(name, out v) ? (int)v : 0; }
		public void SetFloat(string name, float v) { m_Params[name] = v; }
		public float GetFloat(string name) { object v; return m_Params.TryGetValue(name, out v) ? (float)v : 0f; }
		public void Rebind() { Sync(); m_State = "Idle"; m_StateTime = 0f; }
		public void Update(float deltaTime) { Sync(); m_StateTime += deltaTime * m_Speed; }
		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			Sync();
			return new AnimatorStateInfo { m_Hash = StringToHash(m_State), m_Time = m_StateTime / StateLength };
		}
		public AnimatorStateInfo GetNextAnimatorStateInfo(int layer) { return default(AnimatorStateInfo); }
		public bool IsInTransition(int layer) { return false; }
	}
	public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
	public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }

	public class Animation : Behaviour
	{
		public bool Play() { return true; }
		public bool Play(string n) { return true; }
		public bool isPlaying { get { return false; } }
	}

	/// <summary>The engine's old particle renderer (legacy effects): nothing is drawn.</summary>
	public class ParticleRenderer : Renderer { }

	public class ParticleSystem : Component
	{
		bool m_Playing;
		public void Play() { m_Playing = true; }
		public void Stop() { m_Playing = false; }
		public bool isPlaying { get { return m_Playing; } }
		public bool IsAlive() { return m_Playing; }
	}

	public sealed class GUI
	{
		public static int depth { get; set; }
		public static Color color { get; set; }
		public static void DrawTexture(Rect r, Texture t) { }
	}
}
