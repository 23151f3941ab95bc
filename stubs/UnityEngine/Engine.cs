// Stand-in for the Unity engine, which these machines lack: time, input, screen, application, log,
// and the frame loop with the little that the start and the tests need to drive it (scenes, one
// frame, input for the next frame, what the GUI drew and which texts show, whether Quit was called).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// One frame is 1/60 s of real time.
	/// </summary>
	public static class Time
	{
		public static float timeScale { get; set; } = 1f;
		public static float deltaTime { get { return timeScale / 60f; } }
		public static float time { get; internal set; }
		public static int frameCount { get; internal set; }
	}

	/// <summary>
	/// Returns what the driver set for the frame.
	/// </summary>
	public static class Input
	{
		public static float GetAxis(string axisName)
		{
			float value;
			return Engine.axes.TryGetValue(axisName, out value) ? value : 0f;
		}

		public static bool GetKey(KeyCode key) { return Engine.keys.Contains(key); }

		/// <summary>
		/// In pixels, from the bottom left of the screen.
		/// </summary>
		public static Vector3 mousePosition { get { return Engine.mousePosition; } }
	}

	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; }

		/// <summary>
		/// At the end of the frame every scene object goes and the scene is built.
		/// </summary>
		public static void LoadLevel(string name) { Engine.requestedScene = name; }

		public static void Quit() { Engine.quitCalled = true; }
	}

	public static class Debug
	{
		public static void Log(object message) { Console.Error.WriteLine(message); }
		public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration) { }
		public static void DrawLine(Vector3 start, Vector3 end) { }
	}

	public static class Engine
	{
		public class Drawn
		{
			public readonly string kind, text;
			public readonly Rect rect;

			public Drawn(string kind, string text, Rect rect) { this.kind = kind; this.text = text; this.rect = rect; }
		}

		// The scene's objects in the order they were made; prefabs are kept out of it.
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Object> destroyQueue = new List<Object>();
		internal static string requestedScene;
		internal static bool clickTaken;
		static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();

		public static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
		public static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static Vector3 mousePosition;
		public static bool leftButton;
		public static bool quitCalled;
		/// <summary>
		/// What the GUI drew in the last frame.
		/// </summary>
		public static readonly List<Drawn> drawn = new List<Drawn>();

		public static void RegisterScene(string name, Action build) { scenes[name] = build; }

		/// <summary>
		/// Every scene object goes, then the scene registered under name is built.
		/// </summary>
		public static void LoadScene(string name)
		{
			foreach (GameObject go in objects)
			{
				MarkDestroyed(go);
			}
			objects.Clear();
			destroyQueue.Clear();
			Physics.Forget();
			Application.loadedLevelName = name;
			scenes[name]();
		}

		/// <summary>
		/// Keeps an object out of the running scene, as the engine keeps its assets.
		/// </summary>
		public static GameObject Prefab(GameObject go)
		{
			objects.Remove(go);
			return go;
		}

		/// <summary>
		/// Starts a new run: no scene, time and input at their start, the random numbers reseeded.
		/// </summary>
		public static void Reset()
		{
			objects.Clear();
			destroyQueue.Clear();
			Physics.Forget();
			requestedScene = null;
			quitCalled = false;
			axes.Clear();
			keys.Clear();
			mousePosition = Vector3.zero;
			leftButton = false;
			drawn.Clear();
			Time.time = 0f;
			Time.frameCount = 0;
			Time.timeScale = 1f;
			Random.seed = 0;
		}

		public static List<GameObject> SceneObjects()
		{
			return objects.FindAll(go => go.activeInHierarchy);
		}

		public static List<TextMesh> ShowingTexts()
		{
			List<TextMesh> texts = new List<TextMesh>();
			foreach (GameObject go in SceneObjects())
			{
				TextMesh tm = go.GetComponent<TextMesh>();
				if (tm != null)
				{
					texts.Add(tm);
				}
			}
			return texts;
		}

		/// <summary>
		/// Start, the collisions, Update, OnGUI, particles age, destroyed objects go, a requested
		/// scene is built, and time moves on.
		/// </summary>
		public static void Step()
		{
			foreach (MonoBehaviour b in Behaviours())
			{
				if (!b.started && Runs(b))
				{
					b.started = true;
					b.Call("Start", null);
				}
			}
			Physics.Collide();
			Call("Update");
			drawn.Clear();
			clickTaken = false;
			Call("OnGUI");
			foreach (GameObject go in SceneObjects())
			{
				ParticleSystem ps = go.GetComponent<ParticleSystem>();
				if (ps != null)
				{
					ps.Simulate(Time.deltaTime);
				}
			}
			foreach (Object o in destroyQueue.ToArray())
			{
				Component c = o as Component;
				if (c != null)
				{
					c.gameObject.components.Remove(c);
					c.destroyed = true;
				}
				else
				{
					Remove((GameObject)o);
				}
			}
			destroyQueue.Clear();
			if (requestedScene != null)
			{
				string name = requestedScene;
				requestedScene = null;
				LoadScene(name);
			}
			Time.time += Time.deltaTime;
			Time.frameCount++;
		}

		static bool Runs(MonoBehaviour b) { return b.enabled && b.gameObject.activeInHierarchy; }

		static List<MonoBehaviour> Behaviours()
		{
			List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
			{
				foreach (Component c in go.components)
				{
					if (c is MonoBehaviour)
					{
						behaviours.Add((MonoBehaviour)c);
					}
				}
			}
			return behaviours;
		}

		static void Call(string method)
		{
			foreach (MonoBehaviour b in Behaviours())
			{
				if (b.started && Runs(b))
				{
					b.Call(method, null);
				}
			}
		}

		internal static bool HasStartedMethod(GameObject go, string method)
		{
			foreach (Component c in go.components)
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.started && Runs(b) && Component.Method(b.GetType(), method) != null)
				{
					return true;
				}
			}
			return false;
		}

		internal static void Send(GameObject go, string method, object value)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b != null && b.started && Runs(b))
				{
					b.Call(method, value);
				}
			}
		}

		static void Remove(GameObject go)
		{
			foreach (Transform child in go.transform.children.ToArray())
			{
				Remove(child.gameObject);
			}
			if (go.transform.parent != null)
			{
				go.transform.parent.children.Remove(go.transform);
			}
			MarkDestroyed(go);
			objects.Remove(go);
		}

		static void MarkDestroyed(GameObject go)
		{
			go.destroyed = true;
			foreach (Component c in go.components)
			{
				c.destroyed = true;
			}
		}
	}
}
