// Stand-in for the Unity engine's scene management (UnityEngine.SceneManagement) and Resources.
// Scenes are not files here: the host registers each scene, in build order, as code that builds
// its objects; loading runs that code and then wakes the new objects.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	/// <summary>
	/// Scene is a class here, so GetSceneByName gives null for a scene that is not loaded, unlike
	/// Unity, where Scene is a struct and such a lookup gives an invalid one.
	/// </summary>
	public class Scene
	{
		public string name;
		internal bool loaded, activated;
		internal bool live { get { return loaded && activated; } }
		internal IEnumerable<GameObject> roots { get { return Engine.objects.Where(g => g.scene == this && !g.destroyed && g.transform.parent == null).ToList(); } }
		public override string ToString() { return name; }
	}

	public static class SceneManager
	{
		static readonly List<KeyValuePair<string, Action>> _buildOrder = new List<KeyValuePair<string, Action>>();
		static readonly List<KeyValuePair<AsyncOperation, LoadSceneMode>> _pending = new List<KeyValuePair<AsyncOperation, LoadSceneMode>>();
		internal static readonly List<Scene> scenes = new List<Scene>();
		internal static Scene dontDestroyOnLoad, prefabs, detached;
		static Scene _active;

		static SceneManager() { Reset(); }

		internal static void Reset()
		{
			_buildOrder.Clear();
			_pending.Clear();
			scenes.Clear();
			_active = null;
			dontDestroyOnLoad = new Scene { name = "DontDestroyOnLoad", loaded = true, activated = true };
			prefabs = new Scene { name = "Prefabs" };
			detached = new Scene { name = "Detached" };
		}

		/// <summary>The host's part: a scene, in build order, as the code that builds its objects.</summary>
		public static void Register(string name, Action build)
		{
			_buildOrder.Add(new KeyValuePair<string, Action>(name, build));
		}

		/// <summary>The names of the loaded scenes, in load order.</summary>
		public static string[] loadedSceneNames { get { return scenes.Select(s => s.name).ToArray(); } }

		public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			if (!_buildOrder.Any(b => b.Key == sceneName))
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings");
				return null;
			}
			var op = new AsyncOperation { sceneName = sceneName };
			_pending.Add(new KeyValuePair<AsyncOperation, LoadSceneMode>(op, mode));
			return op;
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			LoadSceneAsync(_buildOrder[sceneBuildIndex].Key, LoadSceneMode.Single);
		}

		/// <summary>Each frame a load reaches 0.9, then, once its activation is allowed, builds its scene.</summary>
		internal static void Advance()
		{
			foreach (var pair in _pending.ToList())
			{
				var op = pair.Key;
				// A pending load jumps to 0.9 in a single Advance here, while Unity's progress
				// rises over time.
				if (op.progress < 0.9f) { op.progress = 0.9f; continue; }
				if (!op.allowSceneActivation) break;
				_pending.Remove(pair);
				Activate(op, pair.Value);
			}
		}

		static void Activate(AsyncOperation op, LoadSceneMode mode)
		{
			if (mode == LoadSceneMode.Single)
				foreach (var s in scenes.ToList()) UnloadScene(s);
			int index = _buildOrder.FindIndex(b => b.Key == op.sceneName);
			var scene = new Scene { name = op.sceneName, loaded = true };
			scenes.Add(scene);
			Debug.Log("[scene] loaded " + scene.name);
			Engine.buildingScene = scene;
			try { _buildOrder[index].Value(); }
			finally { Engine.buildingScene = null; }
			scene.activated = true;
			if (mode == LoadSceneMode.Single || _active == null) _active = scene;
			foreach (var root in scene.roots) Engine.WakeTree(root);
			op.progress = 1f;
			op.isDone = true;
		}

		public static bool UnloadScene(string sceneName) { return UnloadScene(GetSceneByName(sceneName)); }
		public static bool UnloadScene(Scene scene)
		{
			if (scene == null || !scene.loaded) return false;
			foreach (var root in scene.roots) Engine.DestroyNow(root);
			scene.loaded = false;
			scenes.Remove(scene);
			if (_active == scene) _active = scenes.LastOrDefault();
			Debug.Log("[scene] unloaded " + scene.name);
			return true;
		}

		public static Scene GetActiveScene() { return _active; }
		public static bool SetActiveScene(Scene scene)
		{
			if (scene == null || !scene.loaded) return false;
			_active = scene;
			return true;
		}
		public static Scene GetSceneByName(string name) { return scenes.FirstOrDefault(s => s.name == name); }

		/// <summary>Moves every object of sourceScene into destinationScene, then drops sourceScene.</summary>
		public static void MergeScenes(Scene sourceScene, Scene destinationScene)
		{
			foreach (var root in sourceScene.roots) root.MoveToScene(destinationScene);
			sourceScene.loaded = false;
			scenes.Remove(sourceScene);
			if (_active == sourceScene) _active = destinationScene;
		}
	}
}

namespace UnityEngine
{
	public class AsyncOperation : YieldInstruction
	{
		internal string sceneName;
		public bool allowSceneActivation = true;
		public float progress { get; internal set; }
		public bool isDone { get; internal set; }
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> registry = new Dictionary<string, Object>();

		/// <summary>The host's part: what Resources.Load returns under this name.</summary>
		public static void Register(string path, Object asset) { registry[path] = asset; }

		public static Object Load(string path)
		{
			Object asset;
			return registry.TryGetValue(path, out asset) ? asset : null;
		}
	}
}
