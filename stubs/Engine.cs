// Stand-in for the Unity engine's object model (UnityEngine): objects, game objects, components,
// transforms, Instantiate, the script messages, coroutines, Invoke and the frame loop that the
// host drives. It runs the game's scripts as the engine would; it draws nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	/// <summary>
	/// Imitates the engine's object model in plain C#. Engine keeps shared lists of objects,
	/// coroutines, queued destroys and invokes, and each Step walks them once in a fixed order,
	/// sending script messages by reflection. Objects built inside Prefab get the prefabs scene and
	/// never join the object list, so no search or frame sees them. Instantiate copies such a tree,
	/// then copies its serialized fields, moves it into the active scene and wakes it.
	/// </summary>
	public class Object
	{
		string _name = "";
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		static bool Gone(Object o) { return o is null || o.destroyed; }
		public static implicit operator bool(Object o) { return !Gone(o); }
		public static bool operator ==(Object a, Object b)
		{
			if (Gone(a) || Gone(b)) return Gone(a) && Gone(b);
			return ReferenceEquals(a, b);
		}
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public override string ToString() { return name; }

		public static T Instantiate<T>(T original) where T : Object { return Engine.Instantiate(original, null, null, null); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return Engine.Instantiate(original, parent, null, null); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return Engine.Instantiate(original, null, position, rotation); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return Engine.Instantiate(original, parent, position, rotation); }

		public static void Destroy(Object obj) { Destroy(obj, 0f); }
		public static void Destroy(Object obj, float t) { if (!Gone(obj)) Engine.destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + t)); }
		public static void DestroyImmediate(Object obj) { Engine.DestroyNow(obj); }

		public static void DontDestroyOnLoad(Object target)
		{
			var go = target as GameObject ?? (target as Component)?.gameObject;
			if (go == null) return;
			// Unity honours DontDestroyOnLoad only for root objects and warns for any other; here
			// a child object moves its whole root tree out of the scene.
			go.transform.root.gameObject.MoveToScene(SceneManager.dontDestroyOnLoad);
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static Object FindObjectOfType(Type type) { return Engine.FindAll(type).FirstOrDefault(); }
		public static T[] FindObjectsOfType<T>() where T : Object { return Engine.FindAll(typeof(T)).Cast<T>().ToArray(); }
	}

	public sealed class GameObject : Object
	{
		internal readonly List<Component> components = new List<Component>();
		public Scene scene { get; internal set; }
		bool _activeSelf = true;
		/// <summary>
		/// Any string can be set as a tag here, unlike Unity, which throws when the tag is not
		/// defined.
		/// </summary>
		public string tag = "Untagged";
		public int layer;

		public GameObject() : this("New Game Object") { }
		public GameObject(string name, params Type[] components)
		{
			this.name = name;
			scene = Engine.buildingScene ?? SceneManager.GetActiveScene();
			AddRaw(components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform());
			if (scene != SceneManager.prefabs) Engine.objects.Add(this);
			foreach (var type in components.Where(t => t != typeof(RectTransform) && t != typeof(Transform)))
				AddComponent(type);
		}

		public Transform transform { get { return (Transform)components[0]; } }
		public bool activeSelf { get { return _activeSelf; } }
		public bool activeInHierarchy { get { return _activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); } }
		internal bool live { get { return !destroyed && scene != null && scene.live; } }

		internal Component AddRaw(Component c)
		{
			c.gameObject = this;
			components.Add(c);
			return c;
		}

		public Component AddComponent(Type type)
		{
			var c = AddRaw((Component)Activator.CreateInstance(type));
			foreach (RequireComponent r in type.GetCustomAttributes(typeof(RequireComponent), true))
				if (GetComponent(r.type) == null) AddComponent(r.type);
			if (live && activeInHierarchy) Engine.Wake(c);
			return c;
		}
		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }

		public Component GetComponent(Type type) { return components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c)); }
		public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
		public T[] GetComponents<T>() { return components.Where(c => !c.destroyed && c is T).Cast<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return transform.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return transform.GetComponentsInChildren<T>(); }

		public void SetActive(bool value)
		{
			if (value == _activeSelf) return;
			bool was = activeInHierarchy;
			_activeSelf = value;
			if (live && was != activeInHierarchy) Engine.ActivationChanged(this, !was);
		}

		/// <summary>Calls the named method on every script of this object, as the engine's SendMessage.</summary>
		public void SendMessage(string methodName, object value = null)
		{
			// A message that no script declares is silently skipped here, unlike Unity's default
			// SendMessage, which logs an error when there is no receiver.
			foreach (var b in GetComponents<MonoBehaviour>())
				Engine.Send(b, methodName, value == null ? new object[0] : new[] { value });
		}

		internal void MoveToScene(Scene s)
		{
			scene = s;
			foreach (Transform child in transform) child.gameObject.MoveToScene(s);
		}

		/// <summary>
		/// Only the exact name is compared here, unlike Unity's GameObject.Find, which also accepts
		/// a slash-separated path through the hierarchy.
		/// </summary>
		public static GameObject Find(string name) { return Engine.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy); }
		public static GameObject FindGameObjectWithTag(string tag) { return FindGameObjectsWithTag(tag).FirstOrDefault(); }
		/// <summary>
		/// An undefined tag gives an empty array here, unlike Unity, which throws for a tag that is
		/// not defined.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) { return Engine.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
	}

	public class Component : Object
	{
		GameObject _gameObject;
		public GameObject gameObject { get { return _gameObject; } internal set { _gameObject = value; } }
		public Transform transform { get { return _gameObject.transform; } }
		public override string name { get { return _gameObject.name; } set { _gameObject.name = value; } }
		public string tag { get { return _gameObject.tag; } set { _gameObject.tag = value; } }

		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return GetComponentsInChildren<T>().FirstOrDefault(); }
		public T[] GetComponentsInChildren<T>()
		{
			var found = new List<T>();
			Collect(transform, found);
			return found.ToArray();
		}
		static void Collect<T>(Transform t, List<T> found)
		{
			if (!t.gameObject.activeInHierarchy) return;
			found.AddRange(t.gameObject.GetComponents<T>());
			foreach (Transform child in t) Collect(child, found);
		}
		public T GetComponentInParent<T>()
		{
			for (var t = transform; t != null; t = t.parent)
			{
				var c = t.gameObject.GetComponent<T>();
				if (c != null && t.gameObject.activeInHierarchy) return c;
			}
			return default(T);
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (value == _enabled) return;
				_enabled = value;
				var mb = this as MonoBehaviour;
				if (mb != null && mb.awakened && gameObject.live && gameObject.activeInHierarchy)
					Engine.Send(mb, value ? "OnEnable" : "OnDisable");
			}
		}
		internal void SetEnabledRaw(bool value) { _enabled = value; }
	}

	public class Coroutine
	{
		internal MonoBehaviour owner;
		internal IEnumerator routine;
		internal object waitFor;
		internal float resumeAt;
		internal int yieldedFrame;
		internal bool done;
	}

	public class YieldInstruction { }
	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}
	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public class MonoBehaviour : Behaviour
	{
		internal bool awakened, started;

		public Coroutine StartCoroutine(IEnumerator routine) { return Engine.StartCoroutine(this, routine); }
		public void StopCoroutine(IEnumerator routine)
		{
			foreach (var c in Engine.coroutines.Where(c => c.owner == this && c.routine == routine)) c.done = true;
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate) { Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, at = Time.time + time, repeat = repeatRate }); }
		public void CancelInvoke() { Engine.invokes.RemoveAll(i => i.owner == this); }

		public static void print(object message) { Debug.Log(message); }
	}

	public class Transform : Component, IEnumerable
	{
		Transform _parent;
		internal readonly List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Quaternion localRotation = Quaternion.identity;
		public Vector3 localScale = Vector3.one;

		public Transform parent { get { return _parent; } set { SetParent(value); } }
		public Transform root { get { return _parent == null ? this : _parent.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToList().GetEnumerator(); }
		/// <summary>
		/// Only a direct child's exact name matches here, unlike Unity's Transform.Find, which also
		/// follows a slash-separated path.
		/// </summary>
		public Transform FindChild(string name) { return children.FirstOrDefault(c => c.name == name); }
		public void SetAsFirstSibling() { if (_parent != null) { _parent.children.Remove(this); _parent.children.Insert(0, this); } }
		public void SetAsLastSibling() { if (_parent != null) { _parent.children.Remove(this); _parent.children.Add(this); } }

		public Vector3 position
		{
			get { return _parent == null ? localPosition : _parent.TransformPoint(localPosition); }
			set { localPosition = _parent == null ? value : _parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return _parent == null ? localRotation : _parent.rotation * localRotation; }
			set { localRotation = _parent == null ? value : Quaternion.Inverse(_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return _parent == null ? localScale : Vector3.Scale(_parent.lossyScale, localScale); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			var local = localPosition + localRotation * Vector3.Scale(localScale, p);
			return _parent == null ? local : _parent.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			var inParent = _parent == null ? p : _parent.InverseTransformPoint(p);
			var v = Quaternion.Inverse(localRotation) * (inParent - localPosition);
			return new Vector3(v.x / localScale.x, v.y / localScale.y, v.z / localScale.z);
		}

		public void SetParent(Transform newParent) { SetParent(newParent, true); }
		public void SetParent(Transform newParent, bool worldPositionStays)
		{
			Vector3 pos = position, scale = lossyScale;
			Quaternion rot = rotation;
			if (_parent != null) _parent.children.Remove(this);
			_parent = newParent;
			if (newParent != null)
			{
				newParent.children.Add(this);
				if (newParent.gameObject.scene != gameObject.scene)
				{
					bool wasLive = gameObject.live;
					gameObject.MoveToScene(newParent.gameObject.scene);
					if (!wasLive && gameObject.live) Engine.WakeTree(gameObject);
				}
			}
			if (worldPositionStays)
			{
				position = pos;
				rotation = rot;
				var ps = newParent == null ? Vector3.one : newParent.lossyScale;
				localScale = new Vector3(scale.x / ps.x, scale.y / ps.y, scale.z / ps.z);
			}
		}
	}

	/// <summary>Engine attributes the scripts carry; they change nothing here.</summary>
	public class HideInInspector : Attribute { }
	public class SerializeField : Attribute { }
	public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
	public class SpaceAttribute : Attribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
	public class RangeAttribute : Attribute { public RangeAttribute(float min, float max) { } }
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public class RequireComponent : Attribute
	{
		public Type type;
		public RequireComponent(Type type) { this.type = type; }
	}

	public static class Time
	{
		public static float time { get; internal set; }
		/// <summary>
		/// This is always one fixed frame of 1/60 s here, in FixedUpdate too. In Unity, deltaTime
		/// follows the real frame time and reads fixedDeltaTime inside FixedUpdate.
		/// </summary>
		public static float deltaTime { get { return Engine.frameTime; } }
		public static int frameCount { get; internal set; }
	}

	/// <summary>
	/// The loop that the host drives: Step runs one frame (scene loads, Start, fixed update and
	/// physics, Update, coroutines, Invoke, LateUpdate, then the destroys that are due).
	/// </summary>
	public static class Engine
	{
		public const float frameTime = 1f / 60f;
		internal static readonly List<GameObject> objects = new List<GameObject>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		internal static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
		internal static readonly List<Invocation> invokes = new List<Invocation>();
		internal static Scene buildingScene;
		/// <summary>Exceptions that scripts threw, as the engine's console would list them.</summary>
		public static readonly List<Exception> errors = new List<Exception>();

		internal class Invocation { public MonoBehaviour owner; public string method; public float at, repeat; }

		/// <summary>Unloads everything and starts the clock again, for a clean test.</summary>
		public static void Reset()
		{
			foreach (var s in SceneManager.scenes.ToList()) SceneManager.UnloadScene(s);
			foreach (var g in objects.ToList()) DestroyNow(g);
			objects.Clear(); coroutines.Clear(); destroyQueue.Clear(); invokes.Clear(); errors.Clear();
			SceneManager.Reset();
			Resources.registry.Clear();
			Physics2D.Reset();
			Time.time = 0; Time.frameCount = 0;
			Debug.history.Clear();
			Gizmos.lines.Clear();
		}

		/// <summary>Builds a prefab: objects made in build live outside every scene until copied.</summary>
		public static GameObject Prefab(Func<GameObject> build)
		{
			var previous = buildingScene;
			buildingScene = SceneManager.prefabs;
			try { return build(); } finally { buildingScene = previous; }
		}

		public static void Run(float seconds)
		{
			int frames = (int)Math.Round(seconds / frameTime);
			for (int i = 0; i < frames; i++) Step();
		}

		public static void Step()
		{
			Time.time += frameTime;
			Time.frameCount++;
			SceneManager.Advance();
			foreach (var b in Behaviours().Where(b => !b.started))
			{
				b.started = true;
				Send(b, "Start");
			}
			// FixedUpdate runs exactly once per frame here. Unity runs it on its own fixed clock,
			// 0.02 s by default, so it can run zero or more times in one frame.
			foreach (var b in Behaviours().Where(b => b.started)) Send(b, "FixedUpdate");
			Physics2D.Simulate(frameTime);
			Resume(c => c.waitFor is WaitForFixedUpdate);
			foreach (var b in Behaviours().Where(b => b.started)) Send(b, "Update");
			Resume(c => !(c.waitFor is WaitForFixedUpdate));
			foreach (var i in invokes.Where(i => i.at <= Time.time).ToList())
			{
				i.at += i.repeat;
				if (i.owner && i.owner.gameObject.activeInHierarchy) Send(i.owner, i.method);
			}
			foreach (var b in Behaviours().Where(b => b.started)) Send(b, "LateUpdate");
			foreach (var d in destroyQueue.Where(d => d.Value <= Time.time + 1e-4f).ToList())
			{
				destroyQueue.Remove(d);
				DestroyNow(d.Key);
			}
			objects.RemoveAll(g => g.destroyed);
			coroutines.RemoveAll(c => c.done);
		}

		/// <summary>Sends OnApplicationPause to every script, as when the app goes to the background.</summary>
		public static void Pause(bool paused)
		{
			foreach (var b in Behaviours(false)) Send(b, "OnApplicationPause", paused);
		}

		internal static IEnumerable<GameObject> LiveObjects() { return objects.Where(g => g.live).ToList(); }

		internal static IEnumerable<MonoBehaviour> Behaviours(bool enabledOnly = true)
		{
			return objects.Where(g => g.live && g.activeInHierarchy).SelectMany(g => g.components.OfType<MonoBehaviour>())
				.Where(b => !b.destroyed && b.awakened && (b.enabled || !enabledOnly)).ToList();
		}

		internal static IEnumerable<Object> FindAll(Type type)
		{
			if (type == typeof(GameObject)) return LiveObjects().Where(g => g.activeInHierarchy);
			return LiveObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).Where(c => !c.destroyed && type.IsInstanceOfType(c));
		}

		#region Messages

		static readonly Dictionary<(Type, string, int), MethodInfo> _methods = new Dictionary<(Type, string, int), MethodInfo>();

		/// <summary>The message's most derived declaration, public or not.</summary>
		static MethodInfo FindMessage(Type type, string name, int arguments)
		{
			MethodInfo m;
			if (_methods.TryGetValue((type, name, arguments), out m)) return m;
			for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length == arguments);
			return _methods[(type, name, arguments)] = m;
		}

		public static void Send(MonoBehaviour b, string message, params object[] args)
		{
			var m = FindMessage(b.GetType(), message, args.Length);
			if (m == null || b.destroyed) return;
			try
			{
				var result = m.Invoke(b, args);
				if (result is IEnumerator) b.StartCoroutine((IEnumerator)result);
			}
			catch (TargetInvocationException e) { Report(e.InnerException); }
		}

		internal static void Report(Exception e)
		{
			errors.Add(e);
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + e.StackTrace);
		}

		internal static void Wake(Component c)
		{
			var b = c as MonoBehaviour;
			if (b == null || b.destroyed) return;
			if (!b.awakened)
			{
				b.awakened = true;
				Send(b, "Awake");
			}
			if (b.enabled && !b.destroyed && b.gameObject.activeInHierarchy) Send(b, "OnEnable");
		}

		/// <summary>Awake and OnEnable for every active script of a tree that has just become live.</summary>
		internal static void WakeTree(GameObject go)
		{
			if (!go.activeInHierarchy || go.destroyed) return;
			foreach (var c in go.components.ToList()) Wake(c);
			foreach (Transform child in go.transform) WakeTree(child.gameObject);
		}

		internal static void ActivationChanged(GameObject go, bool active)
		{
			if (active) { WakeTree(go); return; }
			foreach (var t in go.GetComponentsInChildren<Transform>().Prepend(go.transform))
				foreach (var b in t.gameObject.GetComponents<MonoBehaviour>())
				{
					if (b.awakened && b.enabled) Send(b, "OnDisable");
					foreach (var c in coroutines.Where(c => c.owner == b)) c.done = true;
				}
		}

		#endregion

		#region Coroutines

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine { owner = owner, routine = routine };
			coroutines.Add(c);
			Advance(c);
			return c;
		}

		static void Advance(Coroutine c)
		{
			try
			{
				if (!c.routine.MoveNext()) { c.done = true; return; }
			}
			catch (Exception e) { c.done = true; Report(e); return; }
			var y = c.routine.Current;
			c.yieldedFrame = Time.frameCount;
			c.waitFor = y;
			if (y is WaitForSeconds) c.resumeAt = Time.time + ((WaitForSeconds)y).seconds;
			else if (y is IEnumerator) c.waitFor = StartCoroutine(c.owner, (IEnumerator)y);
		}

		static bool Ready(Coroutine c)
		{
			var w = c.waitFor;
			if (w is WaitForSeconds) return Time.time + 1e-4f >= c.resumeAt;
			if (w is Coroutine) return ((Coroutine)w).done;
			if (w is AsyncOperation) return ((AsyncOperation)w).isDone;
			return Time.frameCount > c.yieldedFrame || w is WaitForFixedUpdate;
		}

		static void Resume(Func<Coroutine, bool> which)
		{
			foreach (var c in coroutines.ToList())
			{
				if (c.done) continue;
				if (!c.owner || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
				if (which(c) && Ready(c)) Advance(c);
			}
		}

		#endregion

		#region Instantiate and Destroy

		internal static T Instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
		{
			var sourceObject = original as GameObject ?? (original as Component)?.gameObject;
			if (sourceObject == null) throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>();
			var previous = buildingScene;
			buildingScene = SceneManager.detached;
			GameObject copy;
			try { copy = Clone(sourceObject, map); }
			finally { buildingScene = previous; }
			foreach (var pair in map.Where(p => p.Key is Component && !(p.Key is Transform)))
				CopyFields(pair.Key, pair.Value, map);
			copy.name = sourceObject.name + "(Clone)";
			copy.transform.localPosition = position ?? sourceObject.transform.position;
			copy.transform.localRotation = rotation ?? sourceObject.transform.rotation;
			copy.MoveToScene(SceneManager.GetActiveScene());
			if (parent != null) copy.transform.SetParent(parent, position.HasValue);
			if (copy.live) WakeTree(copy);
			return original is GameObject ? (T)(Object)copy : (T)map[original];
		}

		static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy.SetActive(source.activeSelf);
			map[source] = copy;
			map[source.transform] = copy.transform;
			CopyTransform(source.transform, copy.transform);
			foreach (var c in source.components.Skip(1).Where(c => !c.destroyed))
				map[c] = copy.AddRaw((Component)Activator.CreateInstance(c.GetType()));
			foreach (Transform child in source.transform)
			{
				var childCopy = Clone(child.gameObject, map);
				childCopy.transform.SetParent(copy.transform, false);
			}
			return copy;
		}

		static void CopyTransform(Transform from, Transform to)
		{
			to.localPosition = from.localPosition;
			to.localRotation = from.localRotation;
			to.localScale = from.localScale;
			var rf = from as RectTransform;
			if (rf != null) ((RectTransform)to).sizeDelta = rf.sizeDelta;
		}

		static bool IsEngineType(Type t) { return t.Assembly == typeof(Object).Assembly; }

		/// <summary>
		/// Copies what the engine would serialize: a script's public and [SerializeField] fields of
		/// serializable types, and every setting of a built-in component. References into the copied
		/// tree point at the copies; lists and arrays become new copies.
		/// </summary>
		static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
		{
			if (to is Behaviour) ((Behaviour)to).SetEnabledRaw(((Behaviour)from).enabled);
			for (var t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					bool serialized = IsEngineType(t)
						? !f.IsNotSerialized
						: (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsNotSerialized && Serializable(f.FieldType);
					if (serialized && !typeof(Delegate).IsAssignableFrom(f.FieldType))
						f.SetValue(to, CopyValue(f.GetValue(from), map));
				}
		}

		static bool Serializable(Type t)
		{
			if (t.IsArray) return Serializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
			return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || IsEngineType(t) || t.IsSerializable;
		}

		static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			var o = value as Object;
			if (o is object) { Object mapped; return map.TryGetValue(o, out mapped) ? mapped : o; }
			var array = value as Array;
			if (array != null)
			{
				var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			var list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				var copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (var item in list) copy.Add(CopyValue(item, map));
				return copy;
			}
			// Dictionaries are copied here, with their keys and values shared. Unity does not
			// serialize dictionary fields, so a Unity clone keeps whatever the field initializer
			// made.
			var dictionary = value as IDictionary;
			if (dictionary != null)
			{
				var copy = (IDictionary)Activator.CreateInstance(value.GetType());
				foreach (DictionaryEntry entry in dictionary) copy.Add(entry.Key, entry.Value);
				return copy;
			}
			// Any other reference, such as an instance of a [Serializable] class, goes to the copy
			// as the same object here unless it is ICopyable. Unity instead gives the clone its
			// own copy.
			var copyable = value as ICopyable;
			return copyable != null ? copyable.Copy() : value;
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj.destroyed) return;
			var go = obj as GameObject;
			if (go == null)
			{
				var c = (Component)obj;
				if (c is Transform) { DestroyNow(c.gameObject); return; }
				Retire(c);
				c.gameObject.components.Remove(c);
				return;
			}
			bool wasLive = go.live && go.activeInHierarchy;
			foreach (Transform child in go.transform) DestroyNow(child.gameObject);
			foreach (var c in go.components.ToList())
			{
				var b = c as MonoBehaviour;
				if (wasLive && b != null && b.awakened && b.enabled) Send(b, "OnDisable");
			}
			foreach (var c in go.components.ToList()) Retire(c);
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			go.destroyed = true;
		}

		static void Retire(Component c)
		{
			var b = c as MonoBehaviour;
			if (b != null && b.awakened && !b.destroyed) Send(b, "OnDestroy");
			c.destroyed = true;
			foreach (var co in coroutines.Where(co => co.owner == c)) co.done = true;
			invokes.RemoveAll(i => i.owner == c);
		}

		#endregion
	}

	/// <summary>A built-in setting that is copied as a new value when its component is copied.</summary>
	internal interface ICopyable { object Copy(); }
}
