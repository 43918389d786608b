// Stand-in for the Unity engine (UnityEngine and its UI, EventSystems and SceneManagement parts): a whole
// engine that is not rebuilt. It holds only the types and members that src/ uses, behaving as Unity does
// where the scripts rely on it, plus Engine, the player loop that the host (start/Host.cs) drives: frames in
// game time at a fixed step, scene loads, timers for Invoke, coroutines and animation events, and 2D overlap
// events. Nothing is drawn and nothing sounds: AudioSource notes what it plays.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;

#pragma warning disable 660, 661 // == is Unity's: a destroyed object equals null
namespace UnityEngine {
	public class Object {
		public string name;
		internal bool destroyed;

		public static bool operator ==(Object a, Object b) {
			bool aGone = a is null || a.destroyed, bGone = b is null || b.destroyed;
			return aGone || bGone ? aGone && bGone : ReferenceEquals(a, b);
		}

		public static bool operator !=(Object a, Object b) => !(a == b);

		public static Object Instantiate(Object original) {
			// Only a GameObject can be copied in this stub, so passing a component throws
			// InvalidCastException, unlike Unity, which copies the component's GameObject and
			// returns the copied component.
			var prefab = (GameObject)original;
			return Instantiate(original, prefab.transform.position, prefab.transform.rotation);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			GameObject copy = ((GameObject)original).Clone();
			copy.name = original.name + "(Clone)";
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			Engine.Enter(copy);
			return copy;
		}

		// Takes effect at the end of the frame.
		public static void Destroy(Object obj) {
			if (obj != null) Engine.doomed.Add(obj);
		}

		/// <summary>
		/// A component passed here throws InvalidCastException in this stub, unlike Unity, which
		/// keeps the component's GameObject.
		/// </summary>
		public static void DontDestroyOnLoad(Object target) => ((GameObject)target).kept = true;
	}

	public class GameObject : Object {
		public string tag = "Untagged";
		public int layer;
		public bool activeSelf { get; private set; } = true;
		internal bool kept, inScene;
		internal readonly List<Component> components = new();

		public GameObject(string name) : this(name, true) {}

		internal GameObject(string name, bool inScene) {
			this.name = name;
			AddComponent<Transform>();
			if (inScene) Engine.Enter(this);
		}

		public Transform transform => (Transform)components[0];
		public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

		/// <summary>
		/// Only an exact name matches in this stub, unlike Unity, which also accepts a path with
		/// slashes through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) => Engine.scene.FirstOrDefault(g => g.name == name && g.activeInHierarchy);

		/// <summary>
		/// Only the flag changes in this stub: activating an object never runs Awake, OnEnable or
		/// OnDisable, unlike Unity.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

		/// <summary>
		/// Inactive children are included in this stub, unlike Unity, which skips them unless asked
		/// to include them.
		/// </summary>
		public T[] GetComponentsInChildren<T>() =>
			components.OfType<T>().Concat(transform.children.SelectMany(c => c.gameObject.GetComponentsInChildren<T>())).ToArray();

		public T AddComponent<T>() where T : Component, new() {
			var component = new T { gameObject = this };
			components.Add(component);
			if (inScene && !Engine.building && activeInHierarchy) Engine.Call(component, "Awake");
			return component;
		}

		// Reaches private methods of every script on the object, as Unity does.
		public void SendMessage(string methodName) => Send(methodName);

		public void SendMessage(string methodName, object value) => Send(methodName, value);

		void Send(string methodName, params object[] args) {
			// A script without the method is skipped silently in this stub, unlike Unity, which by
			// default logs an error when no receiver is found.
			foreach (MonoBehaviour script in components.OfType<MonoBehaviour>().ToList()) Engine.Call(script, methodName, args);
		}

		internal GameObject Clone() {
			var copy = new GameObject(name, false) { tag = tag, layer = layer, activeSelf = activeSelf };
			copy.components.Clear();
			foreach (Component c in components) {
				Component field = c.Copy();
				field.gameObject = copy;
				copy.components.Add(field);
			}
			copy.transform.children = new();
			copy.transform.up = null;
			foreach (Transform child in transform.children) child.gameObject.Clone().transform.parent = copy.transform;
			return copy;
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;

		public T GetComponent<T>() => gameObject.GetComponent<T>();

		internal Component Copy() => (Component)MemberwiseClone();
	}

	public class Transform : Component {
		public Vector3 position;
		public Quaternion rotation = new Quaternion { w = 1 };
		public Vector3 localScale = new Vector3(1, 1, 1);
		internal List<Transform> children = new();
		internal Transform up;

		public Transform parent {
			get => up;
			set {
				up?.children.Remove(this);
				up = value;
				up?.children.Add(this);
			}
		}
	}

	public class MonoBehaviour : Component {
		internal bool started;

		// Runs to the first yield at once, as Unity does.
		public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);

		public void StopAllCoroutines() => Engine.timers.RemoveAll(t => ReferenceEquals(t.owner, this) && t.routine);

		public void Invoke(string methodName, float time) => Engine.Schedule(this, time, () => Engine.Call(this, methodName), false);

		public void CancelInvoke() => Engine.timers.RemoveAll(t => ReferenceEquals(t.owner, this) && !t.routine);
	}

	public class WaitForSeconds {
		public readonly float seconds;
		public WaitForSeconds(float seconds) => this.seconds = seconds;
	}

	/// <summary>
	/// The player loop that the host drives: scenes it lays out by name, frames of a fixed step, touches.
	/// </summary>
	public static class Engine {
		public const float step = 0.02f;
		public const int width = 1600, height = 900; // screen pixels
		public static readonly Dictionary<string, Action> scenes = new();
		public static readonly List<GameObject> scene = new();
		public static readonly List<Touch> touches = new();
		internal static double now, levelStart;
		internal static bool building;
		internal static string nextScene;
		internal static readonly List<Object> doomed = new();
		internal static readonly List<Timer> timers = new();
		internal static readonly HashSet<(int, int)> ignored = new();
		static HashSet<(Collider2D, Collider2D)> contacts = new();

		internal record Timer(Object owner, double at, Action run, bool routine);

		// A new start of the game: nothing of the last one is left running.
		public static void Reset() {
			foreach (GameObject g in scene.ToList()) Kill(g);
			doomed.Clear();
			timers.Clear();
			touches.Clear();
			contacts.Clear();
			AudioSource.played.Clear();
			now = levelStart = 0;
			nextScene = null;
		}

		// A prefab: an object outside the scene that Instantiate copies.
		public static GameObject Prefab(string name) => new GameObject(name, false);

		// Every object not kept by DontDestroyOnLoad goes, the host lays the scene out, then Awake runs.
		public static void Load(string name) {
			nextScene = null;
			foreach (GameObject g in scene.ToList()) if (!Root(g).kept) Kill(g);
			contacts.Clear();
			int first = scene.Count;
			building = true;
			scenes[name]();
			building = false;
			levelStart = now;
			foreach (GameObject g in scene.Skip(first).ToList()) Awake(g);
			Flush();
		}

		public static void Frame() {
			now += step;
			List<MonoBehaviour> live = Live<MonoBehaviour>();
			foreach (MonoBehaviour b in live.Where(b => !b.started)) {
				b.started = true;
				Call(b, "Start");
			}
			foreach (MonoBehaviour b in live) Call(b, "Update");
			Physics();
			foreach (Timer t in timers.Where(t => t.at <= now + 1e-4).ToList()) {
				timers.Remove(t);
				if (!t.owner.destroyed) t.run();
			}
			Flush();
			if (nextScene != null) Load(nextScene);
		}

		internal static void Enter(GameObject g) {
			g.inScene = true;
			scene.Add(g);
			foreach (Transform child in g.transform.children) Enter(child.gameObject);
			if (!building) Awake(g);
		}

		static void Awake(GameObject g) {
			if (!g.activeInHierarchy || g.destroyed) return;
			foreach (MonoBehaviour b in g.components.OfType<MonoBehaviour>().ToList()) Call(b, "Awake");
		}

		static List<T> Live<T>() => scene.Where(g => g.activeInHierarchy).SelectMany(g => g.components.OfType<T>()).ToList();

		static GameObject Root(GameObject g) => g.transform.parent == null ? g : Root(g.transform.parent.gameObject);

		internal static void Call(object target, string name, params object[] args) {
			MethodInfo method = target.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
				.FirstOrDefault(m => m.Name == name && m.GetParameters().Length == args.Length);
			try {
				method?.Invoke(target, args);
			} catch (TargetInvocationException e) {
				ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		internal static void Schedule(Object owner, float delay, Action run, bool routine) => timers.Add(new Timer(owner, now + delay, run, routine));

		internal static void Resume(MonoBehaviour owner, IEnumerator routine) {
			if (routine.MoveNext())
				Schedule(owner, routine.Current is WaitForSeconds w ? w.seconds : 0, () => Resume(owner, routine), true);
		}

		static void Physics() {
			List<Collider2D> all = Live<Collider2D>();
			var touching = new HashSet<(Collider2D, Collider2D)>();
			for (int i = 0; i < all.Count; i++) {
				for (int j = i + 1; j < all.Count; j++) {
					Collider2D a = all[i], b = all[j];
					if (ignored.Contains((a.gameObject.layer, b.gameObject.layer)) || !a.Overlaps(b)) continue;
					touching.Add((a, b));
					if (contacts.Contains((a, b))) continue;
					if (a.isTrigger || b.isTrigger) {
						a.gameObject.SendMessage("OnTriggerEnter2D", b);
						b.gameObject.SendMessage("OnTriggerEnter2D", a);
					} else {
						a.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = b.gameObject });
						b.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { gameObject = a.gameObject });
					}
				}
			}
			contacts = touching;
		}

		static void Flush() {
			while (doomed.Count > 0) {
				Object o = doomed[0];
				doomed.RemoveAt(0);
				if (o is GameObject g) Kill(g);
				else if (o is Component c) {
					c.destroyed = true;
					c.gameObject.components.Remove(c);
				}
			}
		}

		static void Kill(GameObject g) {
			if (g.destroyed) return;
			g.destroyed = true;
			scene.Remove(g);
			foreach (Component c in g.components) c.destroyed = true;
			foreach (Transform child in g.transform.children.ToList()) Kill(child.gameObject);
			g.transform.parent = null;
		}
	}

	public static class Time {
		public static float time => (float)Engine.now;
		/// <summary>
		/// Always the fixed step in this stub, unlike Unity, whose deltaTime changes from frame to
		/// frame.
		/// </summary>
		public static float deltaTime => Engine.step;
		public static float timeSinceLevelLoad => (float)(Engine.now - Engine.levelStart);
	}

	public static class Random {
		static System.Random random = new();

		public static void InitState(int seed) => random = new System.Random(seed);

		public static int Range(int min, int max) => random.Next(min, max);

		// Both ends included.
		public static float Range(float min, float max) => min + random.Next((1 << 24) + 1) / (float)(1 << 24) * (max - min);
	}

	public static class Mathf {
		public const float PI = (float)Math.PI;
		public static float Atan2(float y, float x) => (float)Math.Atan2(y, x);
		public static float Abs(float f) => Math.Abs(f);
		public static float Pow(float f, float p) => (float)Math.Pow(f, p);
		public static float Sin(float f) => (float)Math.Sin(f);
		public static float Clamp01(float value) => Math.Clamp(value, 0, 1);
	}

	public struct Vector2 {
		public float x, y;

		public Vector2(float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3(float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 forward => new Vector3(0, 0, 1);
		public float magnitude => (float)Math.Sqrt(x * x + y * y + z * z);

		public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
		public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);

		// A negative distance moves away from the target.
		public static Vector3 MoveTowards(Vector3 current, Vector3 target, float maxDistanceDelta) {
			Vector3 to = target - current;
			float distance = to.magnitude;
			return distance == 0 || distance <= maxDistanceDelta ? target : current + to * (maxDistanceDelta / distance);
		}

		public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => a + (b - a) * Mathf.Clamp01(t);

		/// <summary>
		/// The z component is left out in this stub, unlike Unity, which prints all three
		/// components.
		/// </summary>
		public override string ToString() => $"({x:0.00}, {y:0.00})";
	}

	public struct Quaternion {
		public float x, y, z, w;

		public static Quaternion AngleAxis(float angle, Vector3 axis) {
			float half = angle * Mathf.PI / 360, s = (float)Math.Sin(half) / axis.magnitude;
			return new Quaternion { x = axis.x * s, y = axis.y * s, z = axis.z * s, w = (float)Math.Cos(half) };
		}
	}

	public struct Color32 {
		public byte r, g, b, a;

		public Color32(byte r, byte g, byte b, byte a) {
			this.r = r;
			this.g = g;
			this.b = b;
			this.a = a;
		}
	}

	public static class Debug {
		public static void Log(object message) => Console.WriteLine(message);
	}

	// Orthographic, centred on the camera's position.
	public class Camera : Component {
		public float orthographicSize = 5;

		public static Camera main => Engine.scene.FirstOrDefault(g => g.tag == "MainCamera" && g.activeInHierarchy)?.GetComponent<Camera>();

		public Vector3 ScreenToWorldPoint(Vector3 p) {
			float unit = 2 * orthographicSize / Engine.height;
			// The z given is returned as is in this stub, unlike Unity, which treats it as a
			// distance in front of the camera.
			return new Vector3(transform.position.x + (p.x - Engine.width / 2f) * unit, transform.position.y + (p.y - Engine.height / 2f) * unit, p.z);
		}
	}

	public enum TouchPhase { Began }

	public struct Touch {
		public int fingerId;
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input {
		public static int touchCount => Engine.touches.Count;
		public static Touch GetTouch(int index) => Engine.touches[index];
	}

	/// <summary>
	/// Clips are assets, so the host lists their animation events: the trigger that starts the clip, the
	/// method the event calls, its time into the clip and its argument. They are sent a frame's timers
	/// later at the soonest, never inside SetTrigger.
	/// </summary>
	public class Animator : Component {
		public List<(string trigger, string method, float time, object arg)> events = new();
		public string state; // the last trigger or bool set, for the host's show

		public void SetTrigger(string name) {
			state = name;
			foreach (var e in events.Where(e => e.trigger == name)) {
				Engine.Schedule(this, e.time, () => {
					if (e.arg == null) gameObject.SendMessage(e.method);
					else gameObject.SendMessage(e.method, e.arg);
				}, false);
			}
		}

		/// <summary>
		/// Only the label is recorded in this stub: no events are scheduled and no transition
		/// happens, unlike Unity, where a bool can drive transitions.
		/// </summary>
		public void SetBool(string name, bool value) => state = name + "=" + value;
	}

	// An axis-aligned box of its size around the object's position.
	public class Collider2D : Component {
		public Vector2 size = new Vector2(1, 1);
		public bool isTrigger;

		internal bool Overlaps(Collider2D other) {
			Vector3 d = transform.position - other.transform.position;
			// Rotation and scale are ignored in this stub, unlike Unity, whose colliders turn and
			// scale with their transform.
			return Math.Abs(d.x) * 2 < size.x + other.size.x && Math.Abs(d.y) * 2 < size.y + other.size.y;
		}
	}

	public class Collision2D {
		public GameObject gameObject;
	}

	public static class Physics2D {
		public static void IgnoreLayerCollision(int layer1, int layer2) {
			Engine.ignored.Add((layer1, layer2));
			Engine.ignored.Add((layer2, layer1));
		}
	}

	// A blank clip: only its name and length.
	public class AudioClip : Object {
		public readonly float length;

		public AudioClip(string name, float length) {
			this.name = name;
			this.length = length;
		}
	}

	public class AudioSource : Component {
		public static readonly List<string> played = new(); // each clip's name as it starts, for the host
		/// <summary>
		/// playOnAwake is never read in this stub, so a source never starts on its own, unlike
		/// Unity, which plays the clip on Awake when it is set.
		/// </summary>
		public bool loop, playOnAwake;
		public AudioClip clip;
		float level = 1;
		double until;

		public float volume { get => level; set => level = Mathf.Clamp01(value); }
		/// <summary>
		/// loop is ignored in this stub, so a looping clip stops counting as playing once its
		/// length has passed, unlike Unity.
		/// </summary>
		public bool isPlaying => Engine.now < until;

		public void Play() => Sound(clip);

		public void PlayOneShot(AudioClip oneShot, float volumeScale) => Sound(oneShot);

		public void Stop() => until = 0;

		void Sound(AudioClip c) {
			played.Add(c.name);
			until = Engine.now + c.length;
		}
	}

	// Art ships as blank placeholders under Resources/ beside the program; a loaded one is a bare object.
	public static class Resources {
		public static Object Load(string path) =>
			File.Exists(Path.Combine(AppContext.BaseDirectory, "Resources", path + ".png")) ? Engine.Prefab(path) : null;
	}
}

namespace UnityEngine.UI {
	public class Text : Component {
		public string text = "";
	}

	public class Image : Component {
		float fill = 1;
		public float fillAmount { get => fill; set => fill = Mathf.Clamp01(value); }
	}
}

namespace UnityEngine.EventSystems {
	// Taps from the host land on the game, never on a UI element.
	public class EventSystem {
		public static EventSystem current = new();
		public bool IsPointerOverGameObject(int pointerId) => false;
	}
}

namespace UnityEngine.SceneManagement {
	public enum LoadSceneMode { Single }

	public static class SceneManager {
		// The load happens at the end of the frame.
		public static void LoadScene(string sceneName, LoadSceneMode mode) => Engine.nextScene = sceneName;
	}
}
