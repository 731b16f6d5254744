// Engine stand-in: the frame loop and the world registry, driven by the host and the tests.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Runs frames of the world: Time advance; Start of components not started yet; FixedUpdate; Update; coroutines
	/// (null, WaitForSeconds, nested, AsyncOperation) and Invoke; LateUpdate; OnGUI; WaitForEndOfFrame coroutines;
	/// pending Destroy; pending level load; OnApplicationQuit once after Quit; one-frame input cleared.
	/// </summary>
	public static class EngineLoop
	{
		const float DefaultFrameStep = 1f / 60f;

		static readonly string[] _builtinTags = { "Untagged", "Respawn", "Finish", "EditorOnly", "MainCamera", "Player", "GameController" };

		static readonly List<GameObject> _objects = new List<GameObject>();
		static readonly List<Component> _pendingStart = new List<Component>();
		static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		static readonly List<Invocation> _invokes = new List<Invocation>();
		static readonly List<Object> _pendingDestroy = new List<Object>();
		static readonly List<(Object obj, double at)> _timedDestroy = new List<(Object, double)>();
		static readonly List<(string name, int index, bool additive, AsyncOperation op)> _levelQueue =
			new List<(string, int, bool, AsyncOperation)>();
		static readonly HashSet<string> _tags = new HashSet<string>(_builtinTags);
		static readonly List<string> _levels = new List<string> { "" };
		static bool _quitSent;
		static string _prefsPath = Path.Combine("run", "playerprefs.json");

		class Invocation
		{
			public MonoBehaviour Owner;
			public string Method;
			public double At;
		}

		/// <summary>Game time of one frame in seconds (default 1/60).</summary>
		public static float FrameStep { get; set; } = DefaultFrameStep;

		/// <summary>Set by Application.Quit; the host stops running frames.</summary>
		public static bool QuitRequested { get; set; }

		/// <summary>What Application.isEditor (and Debug.isDebugBuild) report; false by default.</summary>
		public static bool IsEditor { get; set; }

		/// <summary>The PlayerPrefs file (a JSON dictionary); default run/playerprefs.json under the current directory.</summary>
		public static string PrefsPath
		{
			get => _prefsPath;
			set
			{
				_prefsPath = value;
				PlayerPrefs.Unload();
			}
		}

		/// <summary>Folder of the text assets Resources.Load reads; default "Resources" beside the running assembly.</summary>
		public static string ResourcesPath { get; set; } = Path.Combine(AppContext.BaseDirectory, "Resources");

		/// <summary>Objects Resources.Load returns by path, before the text assets: a test's stand-ins for prefabs (engine data, not here); cleared by Reset.</summary>
		public static Dictionary<string, Object> Assets { get; } = new Dictionary<string, Object>();

		internal static string LevelName { get; private set; } = "";

		internal static int LevelIndex { get; private set; }

		// ---- driving

		/// <summary>The key is down (GetKeyDown and GetKey true) during the next frame only.</summary>
		public static void PressKey(KeyCode key) => Input.PressKey(key);

		public static void RunFrames(int n)
		{
			for (int i = 0; i < n; i++)
				Frame();
		}

		/// <summary>Runs as many frames as make the given seconds at FrameStep (unscaled).</summary>
		public static void RunSeconds(float seconds) => RunFrames((int)Math.Ceiling(seconds / FrameStep - 1e-4));

		/// <summary>Runs one frame.</summary>
		public static void Frame()
		{
			Time.Advance(FrameStep);
			RunStarts();
			Broadcast("FixedUpdate");
			Broadcast("Update");
			RunCoroutines(false);
			RunInvokes();
			Broadcast("LateUpdate");
			Broadcast("OnGUI");
			RunCoroutines(true);
			RunDestroys();
			RunLevelLoads();
			if (QuitRequested && !_quitSent)
			{
				_quitSent = true;
				SendToAll("OnApplicationQuit", null, false);
			}
			_objects.RemoveAll(o => o._destroyed);
			Input.EndFrame();
		}

		/// <summary>Calls the message on every component of the object (name(arg) where that form exists, else name()).</summary>
		public static void Send(GameObject target, string message, object arg = null)
		{
			if (target == null)
				return;
			foreach (var c in target.ComponentList.ToArray())
				if (!c._destroyed)
					Messages.Send(c, message, arg);
		}

		/// <summary>
		/// A fresh world: every object destroyed (OnDestroy only), registries cleared, Time at 0 with timeScale 1 and the
		/// default FrameStep, Input cleared, level "", quit flag and IsEditor cleared, PlayerPrefs reloaded from its file.
		/// </summary>
		public static void Reset()
		{
			foreach (var go in _objects.ToArray())
				if (!go._destroyed && go.transform.parent == null)
				{
					var all = Hierarchy(go);
					foreach (var g in all)
						foreach (var c in g.ComponentList.ToArray())
							if (c.Awoken)
								Messages.Call(c, "OnDestroy");
					foreach (var g in all)
						MarkDestroyed(g);
				}
			_objects.Clear();
			_pendingStart.Clear();
			_coroutines.Clear();
			_invokes.Clear();
			_pendingDestroy.Clear();
			_timedDestroy.Clear();
			_levelQueue.Clear();
			_tags.Clear();
			_tags.UnionWith(_builtinTags);
			_levels.Clear();
			_levels.Add("");
			LevelName = "";
			LevelIndex = 0;
			QuitRequested = false;
			_quitSent = false;
			IsEditor = false;
			FrameStep = DefaultFrameStep;
			Time.Reset(FrameStep);
			Input.Reset();
			PlayerPrefs.Reload();
			Assets.Clear();
		}

		// ---- registry

		internal static void Register(GameObject go) => _objects.Add(go);

		internal static IEnumerable<GameObject> LiveObjects()
		{
			for (int i = 0; i < _objects.Count; i++)
				if (!_objects[i]._destroyed)
					yield return _objects[i];
		}

		internal static void DefineTag(string tag) => _tags.Add(tag);

		internal static bool IsTagDefined(string tag) => tag != null && _tags.Contains(tag);

		static List<GameObject> Hierarchy(GameObject root)
		{
			var list = new List<GameObject> { root };
			for (int i = 0; i < list.Count; i++)
				foreach (var child in list[i].transform.Children)
					list.Add(child.gameObject);
			return list;
		}

		// ---- life cycle

		internal static void ComponentAdded(Component c)
		{
			if (c.gameObject.activeInHierarchy)
				Wake(c);
		}

		/// <summary>Awake (once), then OnEnable when enabled, and Start queued.</summary>
		static void Wake(Component c)
		{
			if (!c.Awoken)
			{
				c.Awoken = true;
				Messages.Call(c, "Awake");
			}
			if (c._destroyed || !c.gameObject.activeInHierarchy)
				return;
			if (!(c is Behaviour b) || b.enabled)
			{
				if (c is Behaviour)
					Messages.Call(c, "OnEnable");
				if (!c.Started)
					_pendingStart.Add(c);
			}
		}

		internal static void ActiveChanged(GameObject go, bool wasActive)
		{
			bool now = go.activeInHierarchy;
			if (now == wasActive)
				return;
			if (now)
				Activate(go);
			else
				Deactivate(go);
		}

		/// <summary>The object became active: Awake / OnEnable / Start queued for it and its active descendants.</summary>
		internal static void Activate(GameObject go)
		{
			foreach (var c in go.ComponentList.ToArray())
			{
				if (!go.activeInHierarchy)
					return;
				if (!c._destroyed)
					Wake(c);
			}
			foreach (Transform child in go.transform)
				if (child.gameObject.activeSelf)
					Activate(child.gameObject);
		}

		/// <summary>The object went inactive: OnDisable for it and its formerly active descendants; their coroutines stop.</summary>
		static void Deactivate(GameObject go)
		{
			foreach (var c in go.ComponentList.ToArray())
			{
				if (c._destroyed)
					continue;
				if (c is Behaviour b && b.enabled && c.Awoken)
					Messages.Call(c, "OnDisable");
				if (c is MonoBehaviour mb)
					mb.StopAllCoroutines();
			}
			foreach (Transform child in go.transform)
				if (child.gameObject.activeSelf)
					Deactivate(child.gameObject);
		}

		internal static void EnabledChanged(Behaviour b)
		{
			if (!b.Awoken || b._destroyed || b.gameObject == null || !b.gameObject.activeInHierarchy)
				return;
			if (b.enabled)
			{
				Messages.Call(b, "OnEnable");
				if (!b.Started)
					_pendingStart.Add(b);
			}
			else
				Messages.Call(b, "OnDisable");
		}

		static void RunStarts()
		{
			bool started = true;
			while (started && _pendingStart.Count > 0)
			{
				started = false;
				var batch = _pendingStart.ToArray();
				_pendingStart.Clear();
				foreach (var c in batch)
				{
					if (c.Started || c._destroyed || !c.gameObject.activeInHierarchy || (c is Behaviour b && !b.enabled))
						continue;
					c.Started = true;
					started = true;
					if (Messages.Call(c, "Start") is IEnumerator routine && c is MonoBehaviour mb)
						mb.StartCoroutine(routine);
				}
			}
		}

		static void Broadcast(string message)
		{
			var cache = Messages.Cache(message, 0);
			int count = _objects.Count;
			for (int i = 0; i < count; i++)
			{
				var go = _objects[i];
				if (go._destroyed || !go.activeInHierarchy)
					continue;
				var list = go.ComponentList;
				for (int j = 0; j < list.Count; j++)
				{
					var c = list[j];
					if (!c.Started || c._destroyed || (c is Behaviour b && !b.enabled))
						continue;
					var m = Messages.Find(c.GetType(), message, 0, cache);
					if (m == null)
						continue;
					if (!go.activeInHierarchy)
						break;
					Messages.Invoke(c, m, null);
					if (j >= list.Count || !ReferenceEquals(list[j], c))
					{
						int k = list.IndexOf(c);
						j = k >= 0 ? k : j - 1;
					}
				}
			}
		}

		/// <summary>Sends the message to every awoken component of active live objects.</summary>
		static void SendToAll(string message, object arg, bool withArgument)
		{
			foreach (var go in _objects.ToArray())
			{
				if (go._destroyed || !go.activeInHierarchy)
					continue;
				foreach (var c in go.ComponentList.ToArray())
				{
					if (!c.Awoken || c._destroyed)
						continue;
					var m = Messages.Find(c.GetType(), message, withArgument ? 1 : 0);
					if (m != null)
						Messages.Invoke(c, m, withArgument ? new[] { arg } : null);
				}
			}
		}

		// ---- coroutines and Invoke

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			var c = new Coroutine(owner, routine);
			_coroutines.Add(c);
			owner.Coroutines.Add(c);
			c.Step();
			return c;
		}

		static void RunCoroutines(bool endOfFrame)
		{
			foreach (var c in _coroutines.ToArray())
			{
				if (c.Done)
					continue;
				if (c.Owner._destroyed || !c.Owner.gameObject.activeInHierarchy)
				{
					c.Stop();
					continue;
				}
				if (endOfFrame ? c.AtEndOfFrame : c.Ready())
					c.Step();
			}
			_coroutines.RemoveAll(c => c.Done);
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay) =>
			_invokes.Add(new Invocation { Owner = owner, Method = method, At = Time.timeAsDouble + delay });

		internal static void CancelInvokes(MonoBehaviour owner, string method) =>
			_invokes.RemoveAll(i => i.Owner == owner && (method == null || i.Method == method));

		static void RunInvokes()
		{
			foreach (var i in _invokes.ToArray())
			{
				if (i.Owner._destroyed)
				{
					_invokes.Remove(i);
					continue;
				}
				if (Time.timeAsDouble < i.At - 1e-6)
					continue;
				_invokes.Remove(i);
				var m = Messages.Find(i.Owner.GetType(), i.Method, 0);
				if (m == null)
					Debug.LogError("Trying to Invoke method: " + i.Owner.GetType().Name + "." + i.Method + " couldn't be called.");
				else
					Messages.Invoke(i.Owner, m, null);
			}
		}

		// ---- destroy

		internal static void ScheduleDestroy(Object obj, float delay)
		{
			if (obj == null)
				return;
			if (delay > 0f)
				_timedDestroy.Add((obj, Time.timeAsDouble + delay));
			else if (!_pendingDestroy.Contains(obj))
				_pendingDestroy.Add(obj);
		}

		static void RunDestroys()
		{
			for (int i = _timedDestroy.Count - 1; i >= 0; i--)
				if (Time.timeAsDouble >= _timedDestroy[i].at - 1e-6)
				{
					_pendingDestroy.Add(_timedDestroy[i].obj);
					_timedDestroy.RemoveAt(i);
				}
			while (_pendingDestroy.Count > 0)
			{
				var batch = _pendingDestroy.ToArray();
				_pendingDestroy.Clear();
				foreach (var obj in batch)
					DestroyNow(obj);
			}
		}

		/// <summary>Destroys at once: OnDisable, OnDestroy, then the object compares equal to null.</summary>
		internal static void DestroyNow(Object obj)
		{
			if (obj == null)
				return;
			switch (obj)
			{
				case GameObject go:
					if (go.activeInHierarchy)
						Deactivate(go);
					var all = Hierarchy(go);
					foreach (var g in all)
						foreach (var c in g.ComponentList.ToArray())
							if (c.Awoken && !c._destroyed)
								Messages.Call(c, "OnDestroy");
					go.transform.DetachForDestroy();
					foreach (var g in all)
						MarkDestroyed(g);
					break;
				case Transform _:
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					break;
				case Component c:
					if (c is Behaviour b && b.enabled && c.Awoken && c.gameObject.activeInHierarchy)
						Messages.Call(c, "OnDisable");
					if (c.Awoken)
						Messages.Call(c, "OnDestroy");
					c.gameObject.ComponentList.Remove(c);
					MarkDestroyed(c);
					break;
				default:
					obj._destroyed = true;
					break;
			}
		}

		static void MarkDestroyed(GameObject go)
		{
			foreach (var c in go.ComponentList)
				MarkDestroyed(c);
			go._destroyed = true;
		}

		static void MarkDestroyed(Component c)
		{
			c._destroyed = true;
			if (c is MonoBehaviour mb)
			{
				mb.StopAllCoroutines();
				CancelInvokes(mb, null);
			}
		}

		// ---- levels

		internal static string LevelNameOf(int index) => index >= 0 && index < _levels.Count ? _levels[index] : "";

		/// <summary>Queues a load for the end of the frame; a level named first time gets the next index.</summary>
		internal static AsyncOperation QueueLevel(string name, bool additive, int index = -1)
		{
			if (index < 0)
				index = _levels.IndexOf(name);
			if (index < 0)
			{
				_levels.Add(name);
				index = _levels.Count - 1;
			}
			var op = new AsyncOperation();
			_levelQueue.Add((name, index, additive, op));
			return op;
		}

		/// <summary>
		/// A level is a blank scene: a non-additive load destroys every non-persistent root, creates the default
		/// "Main Camera", sets the level name and index, then sends OnLevelWasLoaded(int) and OnLevelWasLoaded().
		/// </summary>
		static void RunLevelLoads()
		{
			while (_levelQueue.Count > 0)
			{
				var load = _levelQueue[0];
				_levelQueue.RemoveAt(0);
				if (!load.additive)
				{
					foreach (var go in _objects.ToArray())
						if (!go._destroyed && go.transform.parent == null && !go.Persistent)
							DestroyNow(go);
					CreateMainCamera();
					LevelName = load.name;
					LevelIndex = load.index;
				}
				load.op.isDone = true;
				Log("level '" + load.name + "' loaded" + (load.additive ? " (additive)" : ""));
				if (!load.additive)
				{
					SendToAll("OnLevelWasLoaded", load.index, true);
					SendToAll("OnLevelWasLoaded", null, false);
				}
			}
		}

		/// <summary>The engine's default camera of a new scene: "Main Camera" tagged MainCamera with Camera and AudioListener.</summary>
		public static GameObject CreateMainCamera()
		{
			var go = new GameObject("Main Camera");
			go.tag = "MainCamera";
			go.AddComponent<Camera>();
			go.AddComponent<AudioListener>();
			return go;
		}

		static void Log(string text) => Console.WriteLine("[Engine] " + text);
	}
}
