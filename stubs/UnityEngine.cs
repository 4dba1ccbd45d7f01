// A stand-in for Unity's engine, not the engine itself: only what the game's scripts, its console start and
// its tests call, written from those calls. Engine runs the frames that the real player would run.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public record struct Vector2(float x, float y)
	{
		public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.x - b.x, a.y - b.y);
		public static implicit operator Vector2(Vector3 v) => new Vector2(v.x, v.y);
		public static implicit operator Vector3(Vector2 v) => new Vector3(v.x, v.y, 0);

		public static Vector2 MoveTowards(Vector2 current, Vector2 target, float maxDistanceDelta)
		{
			Vector2 d = target - current;
			float distance = MathF.Sqrt(d.x * d.x + d.y * d.y);
			if (distance <= maxDistanceDelta)
				return target;
			return new Vector2(current.x + d.x / distance * maxDistanceDelta, current.y + d.y / distance * maxDistanceDelta);
		}
	}

	public record struct Vector3(float x, float y, float z);

	public record struct Quaternion(float x, float y, float z, float w)
	{
		public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;

		public static Quaternion RotateTowards(Quaternion from, Quaternion to, float maxDegreesDelta)
		{
			float length = MathF.Sqrt(Dot(to, to));
			to = new Quaternion(to.x / length, to.y / length, to.z / length, to.w / length);
			float cos = Dot(from, to);
			if (cos < 0)
			{
				to = new Quaternion(-to.x, -to.y, -to.z, -to.w);
				cos = -cos;
			}
			double half = Math.Acos(Math.Min(cos, 1));
			double step = maxDegreesDelta * Math.PI / 360;
			if (half <= step)
				return to;
			double a = Math.Sin(half - step) / Math.Sin(half), b = Math.Sin(step) / Math.Sin(half);
			return new Quaternion((float)(a * from.x + b * to.x), (float)(a * from.y + b * to.y),
				(float)(a * from.z + b * to.z), (float)(a * from.w + b * to.w));
		}
	}

	public record struct Rect(float x, float y, float width, float height)
	{
		public Vector2 center => new Vector2(x + width / 2, y + height / 2);
		public bool Contains(Vector2 p) => p.x >= x && p.x < x + width && p.y >= y && p.y < y + height;
	}

	public static class Mathf
	{
		public static float Abs(float f) => Math.Abs(f);
		public static bool Approximately(float a, float b) => Math.Abs(a - b) <= 1e-6f * Math.Max(1, Math.Max(Math.Abs(a), Math.Abs(b)));
	}

	public static class Random
	{
		static System.Random random = new System.Random();
		public static void InitState(int seed) => random = new System.Random(seed);
		public static int Range(int min, int max) => random.Next(min, max);
	}

	public static class Time
	{
		/// <summary>
		/// Fixed at one sixtieth of a second, unlike Unity, which measures each frame's time.
		/// </summary>
		public static float deltaTime = 1f / 60;
	}

	public static class Screen
	{
		public static int width = 1024, height = 768;
	}

	public static class Debug
	{
		public static void Log(object message) => Console.Error.WriteLine(message);
	}

	public class UnityException : Exception { }

	public enum SystemLanguage { English, French, Russian, Spanish }

	public enum TouchPhase { Began, Moved }

	public struct Touch
	{
		public Vector2 position;
		public TouchPhase phase;
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		public static bool mouseHeld;
		public static HashSet<string> keys = new HashSet<string>();
		public static bool GetKey(string name) => keys.Contains(name);
		public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
		/// <summary>
		/// Gives a default Touch for any index, unlike Unity, which reports the touch at that
		/// index.
		/// </summary>
		public static Touch GetTouch(int index) => default;
	}

	public static class Application
	{
		public static int loadedLevel;
		public static void LoadLevel(int level) => Engine.pending = level;
		public static void Quit() => Engine.quit = true;
		public static SystemLanguage systemLanguage => System.Globalization.CultureInfo.CurrentUICulture.TwoLetterISOLanguageName switch
		{
			"ru" => SystemLanguage.Russian,
			"fr" => SystemLanguage.French,
			"es" => SystemLanguage.Spanish,
			_ => SystemLanguage.English
		};
	}

	// Kept as key=value lines in the file at path, read anew on each call so that a restart finds them.
	public static class PlayerPrefs
	{
		public static string path;

		static Dictionary<string, string> Read() => File.Exists(path)
			? File.ReadAllLines(path).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
			: new Dictionary<string, string>();

		static void Write(Action<Dictionary<string, string>> change)
		{
			Dictionary<string, string> prefs = Read();
			change(prefs);
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(path)));
			File.WriteAllLines(path, prefs.Select(p => p.Key + "=" + p.Value));
		}

		public static int GetInt(string key, int defaultValue = 0) => Read().TryGetValue(key, out string v) ? int.Parse(v) : defaultValue;
		public static string GetString(string key, string defaultValue = "") => Read().GetValueOrDefault(key, defaultValue);
		public static void SetInt(string key, int value) => SetString(key, value.ToString());
		public static void SetString(string key, string value) => Write(p => p[key] = value);
		public static void DeleteKey(string key) => Write(p => p.Remove(key));
	}

	public class Object
	{
		public string name;
	}

	public class Component : Object
	{
		public GameObject gameObject;
		public Transform transform => gameObject.transform;
		public T GetComponent<T>() => gameObject.GetComponent<T>();
	}

	public class Behaviour : Component
	{
		public bool enabled = true;
	}

	public class MonoBehaviour : Behaviour
	{
		internal bool started;

		internal void Send(string message) => GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
			?.Invoke(this, BindingFlags.DoNotWrapExceptions, null, null, null);
	}

	public class Transform : Component
	{
		readonly List<Transform> children = new List<Transform>();
		public Vector3 position;
		public Quaternion rotation = new Quaternion(0, 0, 0, 1);
		public Transform GetChild(int index) => children[index];
		/// <summary>
		/// Only adds this transform to the new parent's child list, unlike Unity, which also
		/// removes it from its old parent.
		/// </summary>
		public void SetParent(Transform parent) => parent.children.Add(this);
	}

	public class GameObject : Object
	{
		readonly List<Component> components = new List<Component>();
		public bool activeSelf = true;
		public Transform transform;
		public GameObject gameObject => this;

		public GameObject(string name)
		{
			this.name = name;
			transform = AddComponent<Transform>();
			Engine.scene.Add(this);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			T component = new T { gameObject = this, name = name };
			components.Add(component);
			if (component is MonoBehaviour behaviour)
				Engine.behaviours.Add(behaviour);
			return component;
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public Component GetComponent(string type) => components.FirstOrDefault(c => c.GetType().Name == type);
		/// <summary>
		/// Only sets the flag in this stub, unlike Unity, which also deactivates the children and
		/// calls OnDisable or OnEnable.
		/// </summary>
		public void SetActive(bool value) => activeSelf = value;
		public static GameObject Find(string name) => Engine.scene.FirstOrDefault(g => g.activeSelf && g.name == name);
	}

	public class Renderer : Behaviour
	{
		public int sortingOrder;
	}

	public class Sprite : Object { }

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
	}

	public class BoxCollider2D : Behaviour
	{
		public Vector2 size;
	}

	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		/// <summary>
		/// Prints the clip's name and ignores the position, unlike Unity, which plays the sound at
		/// that point.
		/// </summary>
		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => Console.WriteLine("sound: " + clip.name);
	}

	// An orthographic view, ten world units high, of the Screen's pixels, centred on the world's origin.
	public class Camera : Behaviour
	{
		/// <summary>
		/// Takes the first Camera in the scene, unlike Unity, which looks for an enabled camera
		/// tagged MainCamera.
		/// </summary>
		public static Camera main => Engine.scene.Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null);
		/// <summary>
		/// Does nothing in this stub, unlike Unity, where it makes the camera's view follow its
		/// transform again.
		/// </summary>
		public void ResetWorldToCameraMatrix() { }

		public Vector3 ScreenToWorldPoint(Vector3 p) =>
			new Vector3((p.x - Screen.width / 2f) * 10 / Screen.height, (p.y - Screen.height / 2f) * 10 / Screen.height, p.z);

		public Vector3 WorldToScreenPoint(Vector3 p) =>
			new Vector3(p.x * Screen.height / 10 + Screen.width / 2f, p.y * Screen.height / 10 + Screen.height / 2f, p.z);
	}

	// The player's loop: scenes that build replaces on LoadLevel, Start before the first Update, the mouse messages
	// to the object under the pointer whose BoxCollider2D is enabled, then Update on every enabled behaviour.
	public static class Engine
	{
		public static List<GameObject> scene = new List<GameObject>();
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		public static Action<int> build;
		internal static int pending = -1;
		public static bool quit;
		static bool wasHeld;
		static GameObject pressed;

		public static void Load(int level)
		{
			scene.Clear();
			behaviours.Clear();
			pressed = null;
			pending = -1;
			Application.loadedLevel = level;
			build(level);
		}

		static IEnumerable<MonoBehaviour> Running() =>
			behaviours.Where(b => b.enabled && b.gameObject.activeSelf);

		static void SendMouse(string message)
		{
			foreach (MonoBehaviour b in Running().Where(b => b.gameObject == pressed))
				b.Send(message);
		}

		public static void Frame()
		{
			foreach (MonoBehaviour b in Running().Where(b => !b.started))
			{
				b.started = true;
				b.Send("Start");
			}
			if (Input.mouseHeld && !wasHeld)
			{
				Vector2 p = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				pressed = scene.FirstOrDefault(g => g.activeSelf && g.GetComponent<BoxCollider2D>() is { enabled: true } c
					&& Math.Abs(p.x - g.transform.position.x) <= c.size.x / 2 && Math.Abs(p.y - g.transform.position.y) <= c.size.y / 2);
				SendMouse("OnMouseDown");
			}
			else if (Input.mouseHeld)
				SendMouse("OnMouseDrag");
			else if (wasHeld)
			{
				SendMouse("OnMouseUp");
				pressed = null;
			}
			wasHeld = Input.mouseHeld;
			foreach (MonoBehaviour b in Running().Where(b => b.started))
				b.Send("Update");
			if (pending >= 0)
				Load(pending);
		}
	}
}
