// Stands in for the Unity engine: the members the game scripts call, in plain form, and Engine,
// through which a host builds scenes and runs the frames. It is not the engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using N = System.Numerics;

namespace UnityEngine {
	public static class Engine {
		public static float frameTime = 0.02f;
		public static bool quit;
		public static readonly List<GameObject> objects = new List<GameObject>();
		public static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
		public static readonly List<(Vector3 start, Vector3 end, Color color)> lines = new List<(Vector3, Vector3, Color)>();
		internal static readonly List<(float time, GameObject owner, Action act)> timers = new List<(float, GameObject, Action)>();
		internal static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), down = new HashSet<KeyCode>();
		internal static int? levelToLoad;
		const BindingFlags Any = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		public static void Load(int index) {
			foreach (var s in objects.SelectMany(o => o.GetComponents<MonoBehaviour>())) Call(s, "OnDestroy");
			objects.Clear();
			timers.Clear();
			scenes[index]();
		}

		public static void Press(KeyCode key) { pressed.Add(key); }

		public static void Frame() {
			Time.time += Time.deltaTime;
			down.Clear();
			down.UnionWith(pressed);
			pressed.Clear();
			lines.Clear();
			var scripts = objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<MonoBehaviour>()).ToList();
			foreach (var s in scripts.Where(s => !s.started)) {
				s.started = true;
				Call(s, "Awake");
				Call(s, "Start");
			}
			foreach (var s in scripts.Where(s => s.gameObject.activeInHierarchy)) Call(s, "Update");
			foreach (var a in objects.Where(o => o.activeInHierarchy).SelectMany(o => o.GetComponents<NavMeshAgent>())) a.Step();
			foreach (var t in timers.Where(t => t.time <= Time.time).ToList()) {
				if (timers.Remove(t)) t.act();
			}
			if (levelToLoad is int level) {
				levelToLoad = null;
				Load(level);
			}
		}

		internal static void Remove(GameObject g) {
			foreach (var child in objects.Where(o => o.transform.parent == g.transform).ToList()) Remove(child);
			objects.Remove(g);
			timers.RemoveAll(t => t.owner == g);
			foreach (var s in g.GetComponents<MonoBehaviour>()) Call(s, "OnDestroy");
		}

		// Calls a script's method by name, private too, as the engine calls its messages.
		internal static bool Call(object target, string method, params object[] args) {
			var m = target.GetType().GetMethod(method, Any);
			if (m == null) return false;
			var types = m.GetParameters();
			m.Invoke(target, types.Select((p, i) => args[i] is IConvertible ? Convert.ChangeType(args[i], p.ParameterType, CultureInfo.InvariantCulture) : args[i]).ToArray());
			return true;
		}
	}

	public class Object {
		public string name;

		/// <summary>
		/// The copy gets only the name with (Clone), tag, layer, position and rotation; unlike
		/// Unity's Instantiate, it has no components or children and is always active.
		/// </summary>
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			var g = (GameObject)original;
			var copy = new GameObject(g.name + "(Clone)") { tag = g.tag, layer = g.layer };
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			return copy;
		}

		public static void Destroy(Object obj, float t = 0) {
			Engine.timers.Add((Time.time + t, null, () => Engine.Remove((GameObject)obj)));
		}
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf { get; private set; } = true;
		public readonly Transform transform;
		readonly List<Component> components = new List<Component>();

		public GameObject(string name) {
			this.name = name;
			transform = new Transform { gameObject = this };
			Engine.objects.Add(this);
		}

		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// Only the flag changes; unlike Unity, no OnEnable or OnDisable message is sent.
		/// </summary>
		public void SetActive(bool value) { activeSelf = value; }

		public T AddComponent<T>() where T : Component, new() {
			var c = new T { gameObject = this };
			components.Add(c);
			return c;
		}

		public T GetComponent<T>() { return components.OfType<T>().FirstOrDefault(); }

		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }

		// "A/B/C" is a path from a root object; a plain name matches any active object.
		public static GameObject Find(string name) {
			var parts = name.Split('/', 2);
			foreach (var o in Engine.objects.Where(o => o.name == parts[0] && o.activeInHierarchy)) {
				if (parts.Length == 1) return o;
				var t = o.transform.parent == null ? o.transform.Find(parts[1]) : null;
				if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag) {
			return Engine.objects.FirstOrDefault(o => o.tag == tag && o.activeInHierarchy);
		}

		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) {
			bool received = false;
			foreach (var s in GetComponents<MonoBehaviour>()) received |= Engine.Call(s, methodName, value);
			if (!received && options == SendMessageOptions.RequireReceiver) Debug.Log("SendMessage " + methodName + " has no receiver!");
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public string tag => gameObject.tag;
		public Animation animation => GetComponent<Animation>();
		public AudioSource audio => GetComponent<AudioSource>();

		public T GetComponent<T>() { return gameObject.GetComponent<T>(); }
	}

	public class MonoBehaviour : Component {
		internal bool started;

		public static void print(object message) { Debug.Log(message); }

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0); }

		public void InvokeRepeating(string methodName, float time, float repeatRate) {
			Engine.timers.Add((Time.time + time, gameObject, () => {
				Engine.Call(this, methodName);
				if (repeatRate > 0) InvokeRepeating(methodName, repeatRate, repeatRate);
			}));
		}
	}

	// A child keeps its offset from its parent; rotation does not carry over to children.
	public class Transform : Component {
		public Transform parent;
		public Quaternion rotation = Quaternion.identity;
		Vector3 local;

		public Vector3 position {
			get { return parent == null ? local : parent.position + local; }
			set { local = parent == null ? value : value - parent.position; }
		}

		public void LookAt(Transform target) { rotation = Quaternion.LookRotation(target.position - position); }

		public Transform Find(string name) {
			var t = this;
			foreach (var part in name.Split('/')) {
				t = Engine.objects.Select(o => o.transform).FirstOrDefault(c => c.parent == t && c.gameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}
	}

	public class Collider : Component {
		public float radius = 0.5f;
	}

	// The ground is the plane y = 0.
	public class CharacterController : Collider {
		/// <summary>
		/// Only the ground plane stops the motion; unlike Unity's CharacterController, other
		/// colliders do not block it.
		/// </summary>
		public CollisionFlags Move(Vector3 motion) {
			var p = transform.position + motion;
			var flags = CollisionFlags.None;
			if (p.y <= 0) {
				p.y = 0;
				flags = CollisionFlags.CollidedBelow;
			}
			transform.position = p;
			return flags;
		}
	}

	public class NavMeshAgent : Component {
		public float speed = 3.5f;
		public float stoppingDistance;
		public Vector3 destination;
		public float remainingDistance => Vector3.Distance(transform.position, destination);

		/// <summary>
		/// Moves in a straight line at speed and ignores stoppingDistance, while Unity's agent
		/// follows a path on the NavMesh and stops within stoppingDistance.
		/// </summary>
		internal void Step() {
			var step = speed * Time.deltaTime;
			var to = destination - transform.position;
			transform.position = to.magnitude <= step ? destination : transform.position + to.normalized * step;
		}
	}

	public class AnimationClip : Object {
		public float length = 1;
	}

	public class AnimationState {
		public AnimationClip clip;
		public float speed = 1;
	}

	public class Animation : Component {
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string current;
		float startTime;

		public AnimationState this[string name] => states[name];

		public void AddClip(AnimationClip clip, string newName) { states[newName] = new AnimationState { clip = clip }; }

		/// <summary>
		/// The mode argument is ignored here; playing another clip always stops the current one.
		/// </summary>
		public bool Play(string name, PlayMode mode = PlayMode.StopSameLayer) {
			if (!states.ContainsKey(name)) {
				Debug.Log("The animation state " + name + " could not be played because it couldn't be found!");
				return false;
			}
			if (!IsPlaying(name)) {
				current = name;
				startTime = Time.time;
			}
			return true;
		}

		public bool IsPlaying(string name) {
			return name == current && Time.time - startTime < states[name].clip.length / states[name].speed;
		}

		// The clip playing now, for the host to show; null when none is.
		public string playing => current != null && IsPlaying(current) ? current : null;
	}

	public class AudioSource : Component {
		public bool isPlaying { get; private set; }

		/// <summary>
		/// isPlaying stays true once set; in Unity it turns false when the clip ends or playback is
		/// stopped.
		/// </summary>
		public void Play() { isPlaying = true; }
	}

	public static class AudioListener {
		public static bool pause;
	}

	public struct RaycastHit {
		public Collider collider;
		public Vector3 point;
	}

	public struct LayerMask {
		public int value;
		public static implicit operator int(LayerMask mask) { return mask.value; }
		public static implicit operator LayerMask(int value) { return new LayerMask { value = value }; }
	}

	public static class Physics {
		// Each collider is a sphere around its object; a ray that starts inside one doesn't hit it.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask = ~0) {
			hitInfo = default;
			var d = direction.normalized;
			foreach (var o in Engine.objects.Where(o => o.activeInHierarchy && (layerMask & 1 << o.layer) != 0)) {
				var c = o.GetComponent<Collider>();
				if (c == null) continue;
				var toCentre = o.transform.position - origin;
				float along = Vector3.Dot(toCentre, d), miss2 = Vector3.Dot(toCentre, toCentre) - along * along;
				if (toCentre.magnitude <= c.radius || along < 0 || miss2 > c.radius * c.radius) continue;
				float enter = along - MathF.Sqrt(c.radius * c.radius - miss2);
				if (enter > maxDistance) continue;
				maxDistance = enter;
				hitInfo = new RaycastHit { collider = c, point = origin + d * enter };
			}
			return hitInfo.collider != null;
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

		public float magnitude => MathF.Sqrt(Dot(this, this));
		public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : default;

		public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
		public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
		public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
		public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
		public static Vector3 operator *(Vector3 a, float f) { return new Vector3(a.x * f, a.y * f, a.z * f); }
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z); }
	}

	public struct Quaternion {
		internal N.Quaternion q;

		public static Quaternion identity => new Quaternion { q = N.Quaternion.Identity };

		// Turns +z toward forward, with y up.
		public static Quaternion LookRotation(Vector3 forward) {
			var f = N.Vector3.Normalize(new N.Vector3(forward.x, forward.y, forward.z));
			return new Quaternion { q = N.Quaternion.CreateFromRotationMatrix(N.Matrix4x4.CreateWorld(N.Vector3.Zero, -f, N.Vector3.UnitY)) };
		}

		public static Quaternion Slerp(Quaternion a, Quaternion b, float t) {
			return new Quaternion { q = N.Quaternion.Slerp(a.q, b.q, Math.Clamp(t, 0, 1)) };
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }

		public static Color red => new Color(1, 0, 0);
		public static Color green => new Color(0, 1, 0);
		public override string ToString() { return string.Format(CultureInfo.InvariantCulture, "RGBA({0}, {1}, {2}, {3})", r, g, b, a); }
	}

	public static class Mathf {
		public static int Clamp(int value, int min, int max) { return Math.Clamp(value, min, max); }
	}

	public static class Time {
		public static float time;
		public static float timeScale = 1;
		public static float deltaTime => Engine.frameTime * timeScale;
	}

	public static class Input {
		public static bool GetKeyDown(KeyCode key) { return Engine.down.Contains(key); }
	}

	public static class Debug {
		public static void Log(object message) { Console.WriteLine(message); }

		public static void DrawLine(Vector3 start, Vector3 end, Color color) { Engine.lines.Add((start, end, color)); }
	}

	public static class Application {
		public static void LoadLevel(int index) { Engine.levelToLoad = index; }

		public static void Quit() { Engine.quit = true; }

		/// <summary>
		/// Only logs the address, where Unity's OpenURL opens it.
		/// </summary>
		public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
	}

	// Values last from one run to the next in the file that PLAYERPREFS names, else PlayerPrefs.txt.
	public static class PlayerPrefs {
		static string File => Environment.GetEnvironmentVariable("PLAYERPREFS") ?? "PlayerPrefs.txt";

		static Dictionary<string, int> Read() {
			return !System.IO.File.Exists(File) ? new Dictionary<string, int>()
				: System.IO.File.ReadAllLines(File).Where(l => l.Contains('=')).Select(l => l.Split('=')).ToDictionary(p => p[0], p => int.Parse(p[1]));
		}

		public static int GetInt(string key) { return Read().GetValueOrDefault(key); }

		public static void SetInt(string key, int value) {
			var prefs = Read();
			prefs[key] = value;
			System.IO.File.WriteAllLines(File, prefs.Select(p => p.Key + "=" + p.Value));
		}
	}

	public enum KeyCode { Escape = 27 }
	public enum PlayMode { StopSameLayer, StopAll }
	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
	[Flags] public enum CollisionFlags { None = 0, CollidedBelow = 4 }
}

namespace UnityEngine.UI {
	public class Button : Component {
		public bool interactable = true;
	}
}
