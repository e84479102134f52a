// Stand-in for the Unity engine's output devices and platform services (UnityEngine,
// UnityEngine.Audio): cameras with an orthographic projection, the screen, renderers, particle
// systems, animators and audio keep their settings; a played sound is written to the log, as is
// everything the scripts print. Saving goes to a folder on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		public static Camera main
		{
			get { return Engine.FindAll(typeof(Camera)).Cast<Camera>().FirstOrDefault(c => c.enabled && c.gameObject.tag == "MainCamera"); }
		}

		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			var c = transform.position;
			// Always uses the orthographic projection and ignores fieldOfView; Unity switches to a
			// perspective projection when the camera is not orthographic.
			return new Vector3((p.x - c.x) / (2 * orthographicSize * aspect) + 0.5f, (p.y - c.y) / (2 * orthographicSize) + 0.5f, p.z - c.z);
		}
		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			var c = transform.position;
			return new Vector3(c.x + (v.x - 0.5f) * 2 * orthographicSize * aspect, c.y + (v.y - 0.5f) * 2 * orthographicSize, c.z + v.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			var v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Vector3 ScreenToWorldPoint(Vector3 s)
		{
			return ViewportToWorldPoint(new Vector3(s.x / Screen.width, s.y / Screen.height, s.z));
		}
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed, writable fields here, whereas Unity's screen size is read-only and comes from the
		/// display or window.
		/// </summary>
		public static int width = 1280;
		public static int height = 720;
		public static float dpi = 160;
		public static int sleepTimeout = SleepTimeout.SystemSetting;
	}

	public static class QualitySettings
	{
		public static string[] names = { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" };
		static int _level = 3;
		public static void SetQualityLevel(int index) { _level = index; }
	}

	public class Sprite : Object { }

	public class Material : Object
	{
		readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
		public Color GetColor(string name)
		{
			Color c;
			return _colors.TryGetValue(name, out c) ? c : Color.white;
		}
		public void SetColor(string name, Color value) { _colors[name] = value; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public int sortingOrder;
		public string sortingLayerName = "Default";
		[NonSerialized] Material _material;
		/// <summary>This renderer's own material, made on first use.</summary>
		public Material material
		{
			get { return _material ?? (_material = new Material { name = "Default (Instance)" }); }
			set { _material = value; }
		}
	}

	public class SpriteRenderer : Renderer
	{
		public Sprite sprite;
		public Color color = Color.white;
	}

	public class TrailRenderer : Renderer
	{
		public float time = 5f;
	}

	public class LineRenderer : Renderer
	{
		public List<Vector3> positions = new List<Vector3>();
		public void SetVertexCount(int count)
		{
			while (positions.Count < count) positions.Add(Vector3.zero);
			if (positions.Count > count) positions.RemoveRange(count, positions.Count - count);
		}
		public void SetPosition(int index, Vector3 position) { positions[index] = position; }
	}

	public class ParticleSystem : Component
	{
		public float startLifetime = 5f, startSpeed = 5f, startSize = 1f;
		public Color startColor = Color.white;
		public uint randomSeed;
		public bool isPlaying;
		internal MinMaxCurve rate = 10f;
		internal float radius = 1f;
		internal bool sizeOverLifetimeEnabled, colorOverLifetimeEnabled;
		internal MinMaxGradient colorOverLifetimeColor;

		public void Play() { isPlaying = true; }

		public EmissionModule emission { get { return new EmissionModule { system = this }; } }
		public ShapeModule shape { get { return new ShapeModule { system = this }; } }
		public SizeOverLifetimeModule sizeOverLifetime { get { return new SizeOverLifetimeModule { system = this }; } }
		public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule { system = this }; } }

		/// <summary>The modules write through to their system.</summary>
		public struct EmissionModule
		{
			internal ParticleSystem system;
			public MinMaxCurve rate { get { return system.rate; } set { system.rate = value; } }
		}
		public struct ShapeModule
		{
			internal ParticleSystem system;
			public float radius { get { return system.radius; } set { system.radius = value; } }
		}
		public struct SizeOverLifetimeModule
		{
			internal ParticleSystem system;
			public bool enabled { get { return system.sizeOverLifetimeEnabled; } set { system.sizeOverLifetimeEnabled = value; } }
		}
		public struct ColorOverLifetimeModule
		{
			internal ParticleSystem system;
			public bool enabled { get { return system.colorOverLifetimeEnabled; } set { system.colorOverLifetimeEnabled = value; } }
			public MinMaxGradient color { get { return system.colorOverLifetimeColor; } set { system.colorOverLifetimeColor = value; } }
		}
		public struct MinMaxCurve
		{
			public float constant;
			public static implicit operator MinMaxCurve(float value) { return new MinMaxCurve { constant = value }; }
		}
		public struct MinMaxGradient
		{
			public Gradient gradient;
			public static implicit operator MinMaxGradient(Gradient value) { return new MinMaxGradient { gradient = value }; }
		}
	}

	public class Animator : Behaviour
	{
		Dictionary<string, object> _parameters = new Dictionary<string, object>();
		public void SetBool(string name, bool value) { _parameters[name] = value; }
		public bool GetBool(string name) { object v; return _parameters.TryGetValue(name, out v) && (bool)v; }
		public void SetInteger(string name, int value) { _parameters[name] = value; }
		public int GetInteger(string name) { object v; return _parameters.TryGetValue(name, out v) ? (int)v : 0; }
	}

	public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

	public class AudioClip : Object
	{
		public float length;
		public AudioDataLoadState loadState = AudioDataLoadState.Unloaded;
		public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f, pitch = 1f;
		public bool isPlaying;
		/// <summary>
		/// Only marks the source as playing and logs the clip name; unlike Unity, no sound is
		/// produced.
		/// </summary>
		public void Play()
		{
			isPlaying = true;
			Debug.Log("[sound] " + (clip != null ? clip.name : "(no clip)"));
		}
	}

	public static class Gizmos
	{
		public struct Line { public Vector3 from, to; public Color color; }
		public static Color color = Color.white;
		/// <summary>The lines drawn so far, as the editor would show them.</summary>
		public static readonly List<Line> lines = new List<Line>();
		public static void DrawLine(Vector3 from, Vector3 to) { lines.Add(new Line { from = from, to = to, color = color }); }
	}

	public static class Input
	{
		public static Vector3 mousePosition;
		public static readonly bool[] mouseButtons = new bool[3];
		public static bool GetMouseButton(int button) { return mouseButtons[button]; }
	}

	public static class Debug
	{
		/// <summary>Every line written to the console, for the host and the tests to read.</summary>
		public static readonly List<string> history = new List<string>();
		public static bool quiet;
		public static void Log(object message) { Write(message == null ? "Null" : message.ToString()); }
		public static void LogError(object message) { Write("ERROR: " + message); }
		static void Write(string line)
		{
			history.Add(line);
			if (!quiet) Console.WriteLine(line);
		}
	}

	public static class Application
	{
		/// <summary>GAME_DATA_PATH points it elsewhere; by default a folder in the user's data.</summary>
		public static string persistentDataPath
		{
			get
			{
				var path = Environment.GetEnvironmentVariable("GAME_DATA_PATH");
				if (string.IsNullOrEmpty(path)) path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "julkalendern");
				Directory.CreateDirectory(path);
				return path;
			}
		}
		/// <summary>The StreamingAssets folder beside the host's program.</summary>
		public static string streamingAssetsPath { get { return Path.Combine(AppContext.BaseDirectory, "StreamingAssets"); } }
	}

	public static class PlayerPrefs
	{
		static string file { get { return Path.Combine(Application.persistentDataPath, "playerprefs.txt"); } }

		static Dictionary<string, string> Read()
		{
			return File.Exists(file)
				? File.ReadAllLines(file).Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1))
				: new Dictionary<string, string>();
		}

		public static string GetString(string key)
		{
			string value;
			return Read().TryGetValue(key, out value) ? value : "";
		}
		public static void SetString(string key, string value)
		{
			var all = Read();
			all[key] = value;
			File.WriteAllLines(file, all.Select(p => p.Key + "=" + p.Value));
		}
		/// <summary>
		/// Does nothing, because SetString here writes the file at once; Unity keeps changes in
		/// memory until Save or quit.
		/// </summary>
		public static void Save() { }
	}
}

namespace UnityEngine.Audio
{
	public class AudioMixerSnapshot : Object
	{
		/// <summary>
		/// Logs the snapshot's name and ignores timeToReach; Unity blends the mixer to the snapshot
		/// over that time.
		/// </summary>
		public void TransitionTo(float timeToReach) { Debug.Log("[mixer] " + name); }
	}
}

namespace UnityEngine.Analytics
{
	/// <summary>The engine's own analytics; the scripts import its namespace but call nothing in it.</summary>
	public static class Analytics { }
}
