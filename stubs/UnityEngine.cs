// Stand-in for the Unity engine (UnityEngine, UnityEngine.SceneManagement): a plain host that runs
// these scripts' messages, coroutines and scene loads in frames that the caller runs. No physics,
// rendering or sound: what the scripts set stays readable on the objects.
using System;
using System.Buffers.Binary;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Reflection;
using System.Text;
using System.Text.Json;
using UnityEngine.SceneManagement;

namespace UnityEngine {
	public class Object {
		internal bool destroyed;
		public virtual string name { get; set; }

		public static void Destroy (Object obj) {
			// Destroys at once here, children included, while Unity waits until the end of the
			// frame. Only a GameObject can be passed: a component fails the cast, where Unity
			// would remove just that component.
			Engine.Destroy((GameObject)obj);
		}

		/// <summary>Destroys the object after t seconds of scaled time.</summary>
		public static void Destroy (Object obj, float t) {
			// As with the other Destroy, only a GameObject can be passed here, unlike Unity, which
			// also takes a component.
			Engine.delayed.Add(new KeyValuePair<GameObject, float>((GameObject)obj, Engine.time + t));
		}

		public static void DontDestroyOnLoad (Object target) {
			(target as GameObject ?? ((Component)target).gameObject).kept = true;
		}

		/// <summary>A destroyed object equals null, as in the engine.</summary>
		public static bool operator == (Object a, Object b) {
			bool aNull = ReferenceEquals(a, null) || a.destroyed;
			bool bNull = ReferenceEquals(b, null) || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
		}

		public static bool operator != (Object a, Object b) {
			return !(a == b);
		}
	}

	public class GameObject : Object {
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool activeSelf = true;
		internal bool kept;
		public Transform transform;
		public string tag = "Untagged";

		/// <summary>Every transform is a RectTransform here, so UI objects need no swap.</summary>
		public GameObject (string name) {
			this.name = name;
			transform = new RectTransform();
			transform.gameObject = this;
			components.Add(transform);
			all.Add(this);
		}

		internal bool activeInHierarchy {
			get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
		}

		internal bool isKept {
			get { return transform.parent == null ? kept : transform.parent.gameObject.isKept; }
		}

		public void SetActive (bool value) {
			activeSelf = value;
			Engine.Refresh();
		}

		public T AddComponent<T> () where T : Component, new() {
			T component = new T();
			component.gameObject = this;
			components.Add(component);
			Engine.Refresh();
			return component;
		}

		public T GetComponent<T> () {
			return components.OfType<T>().FirstOrDefault();
		}

		/// <summary>Depth first, on active objects only.</summary>
		public T GetComponentInChildren<T> () {
			T found = activeInHierarchy ? GetComponent<T>() : default(T);
			foreach (Transform child in transform.children) {
				if (found == null) {
					found = child.gameObject.GetComponentInChildren<T>();
				}
			}
			return found;
		}

		/// <summary>
		/// A component without the method is skipped silently, while Unity's default SendMessage
		/// logs an error when no script receives the message.
		/// </summary>
		public void SendMessage (string methodName, object value) {
			foreach (MonoBehaviour behaviour in components.OfType<MonoBehaviour>().ToList()) {
				behaviour.Call(methodName, value);
			}
		}

		/// <summary>
		/// Matches the whole name only; Unity's Find also takes a slash-separated path.
		/// </summary>
		public static GameObject Find (string name) {
			return all.FirstOrDefault(gameObject => gameObject.name == name && gameObject.activeInHierarchy);
		}

		/// <summary>
		/// A tag that is not defined gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag (string tag) {
			return all.Where(gameObject => gameObject.tag == tag && gameObject.activeInHierarchy).ToArray();
		}
	}

	public class Component : Object {
		public GameObject gameObject { get; internal set; }
		public Transform transform { get { return gameObject.transform; } }
		public override string name { get { return gameObject.name; } }

		public T GetComponent<T> () {
			return gameObject.GetComponent<T>();
		}
	}

	public class Behaviour : Component {
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour {
		internal bool awake, live, started;

		public void StartCoroutine (IEnumerator routine) {
			Engine.Coroutine running = new Engine.Coroutine { owner = this, routine = routine };
			Engine.routines.Add(running);
			running.Step();
		}

		/// <summary>Calls a message by name, private ones included, when the script has it.</summary>
		internal void Call (string message, params object[] args) {
			MethodInfo method = GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
			method?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
		}
	}

	public class Transform : Component {
		internal List<Transform> children = new List<Transform>();
		Transform parentTransform;
		Vector3 angles;
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);

		public Transform parent {
			get { return parentTransform; }
			set {
				parentTransform?.children.Remove(this);
				parentTransform = value;
				value?.children.Add(this);
				Engine.Refresh();
			}
		}

		public Vector3 eulerAngles { get { return angles; } }

		/// <summary>
		/// Only the z angle counts here, while Unity derives up from the full rotation. Example: z
		/// = 90 gives (-1, 0, 0).
		/// </summary>
		public Vector3 up {
			get {
				double z = angles.z * Math.PI / 180.0;
				return new Vector3((float)-Math.Sin(z), (float)Math.Cos(z), 0f);
			}
		}

		public void Rotate (Vector3 eulers) {
			// Adds to each stored angle and wraps it into 0 to 360, whereas Unity rotates in local
			// space and derives the angles from a quaternion.
			angles = new Vector3(Wrap(angles.x + eulers.x), Wrap(angles.y + eulers.y), Wrap(angles.z + eulers.z));
		}

		static float Wrap (float angle) {
			return (angle % 360f + 360f) % 360f;
		}
	}

	public class RectTransform : Transform {
		public Vector2 sizeDelta;
	}

	public struct Vector2 {
		public float x, y;

		public Vector2 (float x, float y) {
			this.x = x;
			this.y = y;
		}

		public static implicit operator Vector2 (Vector3 v) {
			return new Vector2(v.x, v.y);
		}
	}

	public struct Vector3 {
		public float x, y, z;

		public Vector3 (float x, float y, float z) {
			this.x = x;
			this.y = y;
			this.z = z;
		}

		public static Vector3 forward { get { return new Vector3(0f, 0f, 1f); } }
		public static Vector3 left { get { return new Vector3(-1f, 0f, 0f); } }
		public static Vector3 right { get { return new Vector3(1f, 0f, 0f); } }

		public static Vector3 operator + (Vector3 a, Vector3 b) {
			return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
		}

		public static Vector3 operator * (Vector3 a, float d) {
			return new Vector3(a.x * d, a.y * d, a.z * d);
		}

		public static Vector3 operator - (Vector3 a) {
			return a * -1f;
		}

		public static float Distance (Vector3 a, Vector3 b) {
			return (float)Math.Sqrt((a.x - b.x) * (a.x - b.x) + (a.y - b.y) * (a.y - b.y) + (a.z - b.z) * (a.z - b.z));
		}
	}

	public struct Color {
		public float r, g, b, a;

		public Color (float r, float g, float b) {
			this.r = r;
			this.g = g;
			this.b = b;
			a = 1f;
		}

		/// <summary>
		/// Compares exactly here; Unity's Color equality allows a tiny difference between
		/// components.
		/// </summary>
		public static bool operator == (Color lhs, Color rhs) {
			return lhs.r == rhs.r && lhs.g == rhs.g && lhs.b == rhs.b && lhs.a == rhs.a;
		}

		public static bool operator != (Color lhs, Color rhs) {
			return !(lhs == rhs);
		}
	}

	public static class Time {
		/// <summary>The frame's length times timeScale.</summary>
		public static float deltaTime { get; internal set; }
		public static float timeScale = 1f;
	}

	/// <summary>Kept in memory for the run.</summary>
	public static class PlayerPrefs {
		internal static Dictionary<string, object> values = new Dictionary<string, object>();

		public static int GetInt (string key, int defaultValue = 0) {
			return Get(key, defaultValue);
		}

		public static float GetFloat (string key, float defaultValue = 0f) {
			return Get(key, defaultValue);
		}

		public static string GetString (string key, string defaultValue = "") {
			return Get(key, defaultValue);
		}

		public static void SetInt (string key, int value) {
			values[key] = value;
		}

		public static void SetFloat (string key, float value) {
			values[key] = value;
		}

		public static void SetString (string key, string value) {
			values[key] = value;
		}

		public static void DeleteKey (string key) {
			values.Remove(key);
		}

		static T Get<T> (string key, T defaultValue) {
			return values.TryGetValue(key, out object value) && value is T found ? found : defaultValue;
		}
	}

	public static class Debug {
		public static void Log (object message) {
			Console.WriteLine(message);
		}
	}

	public enum SystemLanguage { English, Spanish }

	public static class Application {
		public static string identifier = "com.example.game";

		/// <summary>
		/// Only English and Spanish exist here, and any culture other than Spanish gives English,
		/// where Unity reports many more languages.
		/// </summary>
		public static SystemLanguage systemLanguage {
			get { return CultureInfo.CurrentCulture.TwoLetterISOLanguageName == "es" ? SystemLanguage.Spanish : SystemLanguage.English; }
		}

		public static string temporaryCachePath {
			get { return Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "game-cache-" + Environment.ProcessId)).FullName; }
		}

		/// <summary>No browser here: the address is logged.</summary>
		public static void OpenURL (string url) {
			Debug.Log("OpenURL " + url);
		}
	}

	public class WaitForSeconds {
		internal float seconds;

		public WaitForSeconds (float seconds) {
			this.seconds = seconds;
		}
	}

	/// <summary>
	/// A GET that is done when constructed. The setting WWW_REDIRECT ("prefix=replacement") points
	/// addresses that start with prefix at another place, such as this machine.
	/// </summary>
	public class WWW {
		static HttpClient client = new HttpClient();
		byte[] bytes = new byte[0];
		public string error;

		public WWW (string url) {
			string[] redirect = (Environment.GetEnvironmentVariable("WWW_REDIRECT") ?? string.Empty).Split('=', 2);
			if (redirect.Length == 2 && url.StartsWith(redirect[0])) {
				url = redirect[1] + url.Substring(redirect[0].Length);
			}
			try {
				HttpResponseMessage response = client.GetAsync(url).Result;
				bytes = response.Content.ReadAsByteArrayAsync().Result;
				if (!response.IsSuccessStatusCode) {
					error = (int)response.StatusCode + " " + response.ReasonPhrase;
				}
			} catch (Exception e) {
				error = e.GetBaseException().Message;
			}
		}

		public string text { get { return Encoding.UTF8.GetString(bytes); } }

		public Texture2D texture {
			get {
				Texture2D texture = new Texture2D(2, 2);
				texture.LoadImage(bytes);
				return texture;
			}
		}
	}

	public static class JsonUtility {
		/// <summary>Public fields, nested arrays; throws on bad JSON.</summary>
		public static T FromJson<T> (string json) {
			return JsonSerializer.Deserialize<T>(json, new JsonSerializerOptions { IncludeFields = true });
		}
	}

	public class Texture2D : Object {
		byte[] png;
		public int width, height;

		public Texture2D (int width, int height) {
			this.width = width;
			this.height = height;
		}

		/// <summary>Takes a PNG only, its size read from the header.</summary>
		public bool LoadImage (byte[] data) {
			byte[] signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
			if (data.Length < 24 || !data.Take(8).SequenceEqual(signature)) {
				return false;
			}
			width = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(16));
			height = BinaryPrimitives.ReadInt32BigEndian(data.AsSpan(20));
			png = data;
			return true;
		}

		/// <summary>The PNG that the texture holds; null when it holds none.</summary>
		public byte[] EncodeToPNG () {
			// Hands back the same bytes that LoadImage took, not a fresh encoding of the pixels as
			// in Unity.
			return png;
		}
	}

	public enum ForceMode2D { Impulse }

	public class Rigidbody2D : Component {
		public float gravityScale = 1f;
		public float mass = 1f;
		public Vector2 velocity;

		/// <summary>An impulse changes the velocity by force / mass.</summary>
		public void AddForce (Vector2 force, ForceMode2D mode) {
			velocity = new Vector2(velocity.x + force.x / mass, velocity.y + force.y / mass);
		}
	}

	public class Collider2D : Behaviour {
	}

	public class Collision2D {
		public GameObject gameObject;
	}

	public class SpriteRenderer : Component {
		public Color color;
	}

	public class Animator : Behaviour {
		public string state;

		public void Play (string stateName) {
			state = stateName;
		}
	}

	public class AudioClip : Object {
		public float length;
	}

	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public float spatialBlend;
		public bool isPlaying;

		public void Play () {
			isPlaying = true;
		}
	}

	/// <summary>The host's part, which Unity has no public call for: scenes, frames, a fresh start.</summary>
	public static class Engine {
		/// <summary>Builds the objects of a build index and returns the scene's name.</summary>
		public static Func<int, string> BuildScene;
		internal static bool loading;
		internal static float time;
		internal static List<Coroutine> routines = new List<Coroutine>();
		internal static List<KeyValuePair<GameObject, float>> delayed = new List<KeyValuePair<GameObject, float>>();

		internal class Coroutine {
			internal MonoBehaviour owner;
			internal IEnumerator routine;
			float wait;

			/// <summary>Runs to the next yield: null or a WWW waits a frame, WaitForSeconds its time.</summary>
			internal void Step () {
				if (routine.MoveNext()) {
					wait = routine.Current is WaitForSeconds delay ? delay.seconds : 0f;
				} else {
					routines.Remove(this);
				}
			}

			internal void Resume () {
				wait -= Time.deltaTime;
				if (wait <= 0f && routines.Contains(this)) {
					Step();
				}
			}
		}

		/// <summary>One frame: Start where due, Update, then the coroutines and delayed destroys.</summary>
		public static void RunFrame (float seconds) {
			Time.deltaTime = seconds * Time.timeScale;
			time += Time.deltaTime;
			List<Coroutine> waiting = routines.ToList();
			foreach (MonoBehaviour behaviour in Behaviours()) {
				if (behaviour.live && !behaviour.started) {
					behaviour.started = true;
					behaviour.Call("Start");
				}
			}
			foreach (MonoBehaviour behaviour in Behaviours()) {
				if (behaviour.live && behaviour.started) {
					behaviour.Call("Update");
				}
			}
			foreach (Coroutine running in waiting) {
				running.Resume();
			}
			foreach (KeyValuePair<GameObject, float> due in delayed.Where(pair => pair.Value <= time).ToList()) {
				delayed.Remove(due);
				Destroy(due.Key);
			}
		}

		/// <summary>Starts afresh: no objects, coroutines, saved values, cache or SDK subscribers.</summary>
		public static void Reset () {
			foreach (GameObject gameObject in GameObject.all.ToList()) {
				Destroy(gameObject);
			}
			routines.Clear();
			delayed.Clear();
			PlayerPrefs.values.Clear();
			Directory.Delete(Application.temporaryCachePath, true);
			Time.timeScale = 1f;
			time = 0f;
			FyberPlugin.Fyber.Reset();
			Firebase.Messaging.FirebaseMessaging.MessageReceived = null;
			Firebase.Messaging.FirebaseMessaging.TokenReceived = null;
		}

		internal static List<MonoBehaviour> Behaviours () {
			return GameObject.all.ToList().SelectMany(gameObject => gameObject.components.OfType<MonoBehaviour>()).ToList();
		}

		/// <summary>Sends Awake and OnEnable to what has become active, OnDisable to what has not.</summary>
		internal static void Refresh () {
			if (loading) {
				return;
			}
			foreach (MonoBehaviour behaviour in Behaviours()) {
				bool active = behaviour.gameObject.activeInHierarchy;
				if (active && !behaviour.awake) {
					behaviour.awake = true;
					behaviour.Call("Awake");
				}
				if (active && !behaviour.live && behaviour.enabled && !behaviour.destroyed) {
					behaviour.live = true;
					behaviour.Call("OnEnable");
				}
				if (!active && behaviour.live) {
					behaviour.live = false;
					behaviour.Call("OnDisable");
				}
			}
			routines.RemoveAll(running => !running.owner.gameObject.activeInHierarchy);
		}

		internal static void Destroy (GameObject gameObject) {
			if (gameObject.destroyed) {
				return;
			}
			foreach (Transform child in gameObject.transform.children.ToList()) {
				Destroy(child.gameObject);
			}
			foreach (MonoBehaviour behaviour in gameObject.components.OfType<MonoBehaviour>().ToList()) {
				if (behaviour.live) {
					behaviour.live = false;
					behaviour.Call("OnDisable");
				}
				if (behaviour.awake) {
					behaviour.Call("OnDestroy");
				}
			}
			gameObject.destroyed = true;
			gameObject.components.ForEach(component => component.destroyed = true);
			gameObject.transform.parent?.children.Remove(gameObject.transform);
			GameObject.all.Remove(gameObject);
			routines.RemoveAll(running => running.owner.destroyed);
		}
	}
}

namespace UnityEngine.SceneManagement {
	public struct Scene {
		public int buildIndex;
		public string name;
	}

	public static class SceneManager {
		static Scene active;

		public static Scene GetActiveScene () {
			return active;
		}

		/// <summary>
		/// Destroys what is not kept, makes the scene active, lets the host build its objects, wakes
		/// them, then sends OnLevelWasLoaded.
		/// </summary>
		public static void LoadScene (int sceneBuildIndex) {
			// Runs to the end before returning, with the new scene's objects built and awake,
			// while Unity finishes a LoadScene only in the next frame.
			foreach (GameObject gameObject in GameObject.all.ToList()) {
				if (!gameObject.isKept) {
					Engine.Destroy(gameObject);
				}
			}
			active = new Scene { buildIndex = sceneBuildIndex };
			Engine.loading = true;
			active.name = Engine.BuildScene(sceneBuildIndex);
			Engine.loading = false;
			Engine.Refresh();
			foreach (MonoBehaviour behaviour in Engine.Behaviours()) {
				if (behaviour.live) {
					behaviour.Call("OnLevelWasLoaded", sceneBuildIndex);
				}
			}
		}
	}
}
