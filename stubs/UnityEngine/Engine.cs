// A stand-in for the Unity engine: the scenes, the frame loop and the console that takes the window's place;
// also Time, Screen, Application, Debug and Input.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
	public enum KeyCode { W, A, S, D, Q, E, LeftShift, Escape, Mouse2 }

	// Game time: each frame is one fixed step of 0.02 s.
	public static class Time
	{
		internal static long frames;
		public static float fixedDeltaTime => 0.02f;
		public static float time => frames * fixedDeltaTime;
		public static float realtimeSinceStartup => time;
	}

	public static class Screen
	{
		public static int width => 1024;
		public static int height => 768;
	}

	public static class Application
	{
		public static void LoadLevel(string name) => Engine.LoadLevel(name);
	}

	public static class Debug
	{
		public static void Log(object message) => Console.WriteLine(message);
		public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
		public static void LogError(object message) => Console.WriteLine("Error: " + message);
	}

	public static class Input
	{
		// Each held key with the game time at which it is let go.
		internal static Dictionary<KeyCode, float> held = new Dictionary<KeyCode, float>();
		internal static HashSet<KeyCode> down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
		internal static int button = -1;
		internal static float scroll;

		// Bottom left origin, as in Unity.
		public static Vector3 mousePosition { get; internal set; }

		public static bool GetKey(KeyCode key) => held.ContainsKey(key);
		public static bool GetKeyDown(KeyCode key) => down.Contains(key);
		public static bool GetKeyUp(KeyCode key) => up.Contains(key);
		public static bool GetMouseButton(int button) => Input.button == button;
		public static float GetAxis(string axisName) => axisName == "Mouse ScrollWheel" ? scroll : 0;
	}

	// The host's side: the example registers the scenes and runs the console.
	public static class Engine
	{
		internal static List<GameObject> objects = new List<GameObject>(), destroys = new List<GameObject>();
		internal static bool prefab;
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
		static Stopwatch clock = Stopwatch.StartNew();
		static bool inFrame;
		internal static string pendingLevel;

		public static void Register(string name, Action build) => scenes[name] = build;

		// Builds a prefab: its objects stay out of the scene and get no messages; their clones do.
		public static GameObject Prefab(Func<GameObject> build)
		{
			prefab = true;
			try { return build(); }
			finally { prefab = false; }
		}

		internal static IEnumerable<T> Live<T>() => objects.SelectMany(o => o.components).OfType<T>();

		// During a frame the load waits for the frame's end; everything not kept is destroyed first.
		internal static void LoadLevel(string name)
		{
			if (inFrame)
			{
				pendingLevel = name;
				return;
			}
			objects.Where(o => !o.transform.root.gameObject.kept).ToList().ForEach(Remove);
			Network.sceneViews = 1000 * (scenes.Keys.ToList().IndexOf(name) + 1);
			scenes[name]();
		}

		static void Remove(GameObject o)
		{
			o.destroyed = true;
			o.components.ForEach(c => c.destroyed = true);
			objects.Remove(o);
			foreach (Transform child in o.transform)
				Remove(child.gameObject);
		}

		internal static GameObject Copy(GameObject original, Transform parent)
		{
			var copy = new GameObject(original.name) { tag = original.tag };
			copy.transform.position = original.transform.position;
			copy.transform.rotation = original.transform.rotation;
			copy.transform.localScale = original.transform.localScale;
			copy.transform.parent = parent;
			foreach (Component c in original.components.Where(c => !(c is Transform)))
				copy.Attach(c.Clone());
			foreach (Transform child in original.transform)
				Copy(child.gameObject, copy.transform);
			return copy;
		}

		// Calls a script's method, private or not; an exception is printed and the frame goes on.
		internal static void Send(Component c, string message, params object[] args)
		{
			if (!methods.TryGetValue((c.GetType(), message), out MethodInfo m))
				methods[(c.GetType(), message)] = m = c is MonoBehaviour
					? c.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) : null;
			try
			{
				m?.Invoke(c, m.GetParameters().Length == 0 ? null : args);
			}
			catch (TargetInvocationException e)
			{
				Console.WriteLine(e.InnerException.GetType().Name + ": " + e.InnerException.Message);
			}
		}

		internal static void SendTo(GameObject o, string message, params object[] args)
		{
			foreach (MonoBehaviour m in o.components.OfType<MonoBehaviour>().ToList())
				Send(m, message, args);
		}

		internal static void SendAll(string message, params object[] args)
		{
			foreach (MonoBehaviour m in Live<MonoBehaviour>().Where(m => m.started).ToList())
				Send(m, message, args);
		}

		static void Frame()
		{
			inFrame = true;
			Time.frames++;
			foreach (KeyCode key in Input.held.Keys.Where(k => Input.held[k] <= Time.time).ToList())
			{
				Input.held.Remove(key);
				Input.up.Add(key);
			}
			foreach (MonoBehaviour m in Live<MonoBehaviour>().Where(m => !m.started).ToList())
			{
				m.started = true;
				Send(m, "Start");
			}
			SendAll("FixedUpdate");
			Physics.Step();
			SendAll("Update");
			SendAll("LateUpdate");
			Network.Step();
			SendAll("OnGUI");
			GUI.EndFrame();
			destroys.Where(o => !o.destroyed).ToList().ForEach(Remove);
			destroys.Clear();
			Input.down.Clear();
			Input.up.Clear();
			Input.button = -1;
			Input.scroll = 0;
			inFrame = false;
			if (pendingLevel != null)
			{
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevel(level);
			}
		}

		// The console: one command a line, until `quit` or the end of the input.
		public static void Run(TextReader input)
		{
			CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
			Frame();
			for (string line; (line = input.ReadLine()?.Trim()) != null && line != "quit";)
			{
				try
				{
					Command(line);
				}
				catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
				{
					Console.WriteLine(e.Message);
				}
			}
			Network.Disconnect();
		}

		static void Command(string line)
		{
			string[] words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
			string rest = words.Length == 0 ? "" : line.Substring(words[0].Length).Trim();
			switch (words.FirstOrDefault())
			{
			case null:
				break;
			case "screen":
				GUI.shown.ForEach(c => Console.WriteLine(c));
				break;
			case "objects":
				Camera camera = Live<Camera>().FirstOrDefault(c => c.enabled);
				objects.Where(o => o.transform.parent == null).ToList().ForEach(o => Show(o, camera, ""));
				break;
			case "click":
			case "rclick":
				Click(words[0] == "click" ? 0 : 1, rest);
				break;
			case "type":
				GUI.typed = rest;
				Frame();
				Frame();
				break;
			case "key":
				KeyCode key = Enum.Parse<KeyCode>(words[1]);
				// Let go half a frame early, so that float rounding of the game time never adds or drops a frame.
				Input.held[key] = Time.time + float.Parse(words[2]) - Time.fixedDeltaTime / 2;
				Input.down.Add(key);
				break;
			case "scroll":
				Input.scroll = float.Parse(rest);
				Frame();
				break;
			case "wait":
				Wait(float.Parse(rest));
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
			}
		}

		// Presses for one frame at GUI coordinates (top left origin) or on the control that reads LABEL, then releases.
		static void Click(int button, string where)
		{
			string[] xy = where.Split(' ');
			Vector2 p;
			if (xy.Length == 2 && float.TryParse(xy[0], out float x) && float.TryParse(xy[1], out float y))
				p = new Vector2(x, y);
			else
			{
				GUI.Control c = GUI.shown.FirstOrDefault(c => c.kind != "Label" && c.kind != "Texture" && (c.label == where || c.label == "\"" + where + "\""));
				if (c.label == null)
				{
					Console.WriteLine("no control reads " + where);
					return;
				}
				p = new Vector2(c.rect.x + c.rect.width / 2, c.rect.y + c.rect.height / 2);
			}
			Input.mousePosition = new Vector3(p.x, Screen.height - p.y, 0);
			Input.button = button;
			if (button == 0)
				GUI.click = p;
			Frame();
			Frame();
		}

		// Runs frames, paced to real time only while networked.
		static void Wait(float seconds)
		{
			for (int i = 0; i < Math.Round(seconds / Time.fixedDeltaTime); i++)
			{
				long due = clock.ElapsedMilliseconds + 20;
				Frame();
				if (Network.active && due > clock.ElapsedMilliseconds)
					Thread.Sleep((int)(due - clock.ElapsedMilliseconds));
			}
		}

		static void Show(GameObject o, Camera camera, string indent)
		{
			string line = indent + o.name;
			if (indent == "")
			{
				line += " " + o.transform.position;
				Vector3 s = camera == null ? Vector3.zero : camera.WorldToScreenPoint(o.transform.position);
				if (s.z > 0)
					line += $" screen {s.x:0} {Screen.height - s.y:0}";
			}
			if (o.transform.localScale != Vector3.one)
				line += " scale " + o.transform.localScale;
			foreach (string state in o.components.Select(c => c.State()).Where(s => s != null))
				line += ", " + state;
			if (indent == "" || line != indent + o.name)
				Console.WriteLine(line);
			foreach (Transform child in o.transform)
				Show(child.gameObject, camera, indent + "  ");
		}
	}
}
