// Part of the plain stand-in for the Unity engine: the host's side (frames, input, scenes, application events). Only the example and the tests call it.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class EngineHost
	{
		#region Engine state
		internal static readonly List<GameObject> _sceneObjects = new List<GameObject>();
		internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		internal static readonly List<MonoBehaviour> _pendingStart = new List<MonoBehaviour>();
		internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
		internal static readonly List<MonoBehaviour.Invocation> _invocations = new List<MonoBehaviour.Invocation>();
		internal static readonly List<KeyValuePair<Object, float>> _pendingDestroy = new List<KeyValuePair<Object, float>>();
		internal static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
		internal static int _frame;
		internal static bool _resetting;
		#endregion

		#region Setup
		/// <summary>
		/// Destroys every object (kept ones too; only OnDestroy runs) and clears scenes, resource cache, input, time
		/// and the PlayerPrefs cache. The persistent data path and ResourcesRoot stay as set.
		/// </summary>
		public static void Reset()
		{
			_resetting = true;
			try
			{
				foreach (GameObject go in _sceneObjects.ToArray().Where(g => g.transform.parent == null))
					Object.DestroyNow(go);
			}
			finally
			{
				_resetting = false;
			}
			_sceneObjects.Clear();
			_behaviours.Clear();
			_pendingStart.Clear();
			_coroutines.Clear();
			_invocations.Clear();
			_pendingDestroy.Clear();
			_scenes.Clear();
			_frame = 0;
			Resources.ClearCache();
			Input._current = new Input.State();
			Input._previous = new Input.State();
			Time.Reset();
			PlayerPrefs.ClearCache();
			Shader._globalTextures.Clear();
			RenderSettings.skybox = null;
			Random.Reseed();
			Application.loadedLevelName = "";
			Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
		}

		public static void RegisterScene(string name, Action builder) { _scenes[name] = builder; }

		public static void SetPersistentDataPath(string path) { Application.SetPersistentDataPath(path); }

		/// <summary>Folder of the Resources JSON files; default "Resources" beside the program.</summary>
		public static string ResourcesRoot
		{
			get { return Resources._root; }
			set
			{
				Resources._root = value;
				Resources.ClearCache();
			}
		}

		public static void SetInternetReachability(NetworkReachability reachability) { Application.internetReachability = reachability; }
		#endregion

		#region Input
		public static void SetTouches(params Touch[] touches) { Input._current._touches = touches ?? new Touch[0]; }

		public static void ClearTouches() { Input._current._touches = new Touch[0]; }

		public static void SetMouse(Vector3 position, bool button0Held)
		{
			Input._current._mousePosition = position;
			Input._current._mouse[0] = button0Held;
		}

		public static void SetButton(string name, bool held) { Input._current._buttons[name] = held; }

		public static void SetKey(KeyCode key, bool held) { Input._current._keys[Input.KeyName(key)] = held; }

		public static void SetKey(string name, bool held) { Input._current._keys[name] = held; }
		#endregion

		#region Application events
		public static void SendApplicationPause(bool paused)
		{
			foreach (MonoBehaviour behaviour in LiveBehaviours())
				behaviour.Call("OnApplicationPause", paused);
		}

		public static void SendApplicationQuit()
		{
			foreach (MonoBehaviour behaviour in LiveBehaviours())
				behaviour.Call("OnApplicationQuit");
		}

		static MonoBehaviour[] LiveBehaviours()
		{
			return _behaviours.Where(b => !b._destroyed && b.gameObject.activeInHierarchy).ToArray();
		}
		#endregion

		#region Frames
		public static void Tick(float deltaSeconds, int frames)
		{
			for (int i = 0; i < frames; i++)
				Tick(deltaSeconds);
		}

		/// <summary>
		/// One frame: time, pending Start, Update, due Invokes, coroutines, animations and audio, end-of-frame
		/// destroys, then this frame's input becomes the previous frame's.
		/// </summary>
		public static void Tick(float deltaSeconds)
		{
			_frame++;
			Time.Advance(deltaSeconds);
			RunPendingStarts();
			// Each frame sends only Update to scripts in this stub; LateUpdate, which Unity sends
			// after every Update, and FixedUpdate, which Unity sends on its fixed physics step,
			// are never called here.
			foreach (MonoBehaviour behaviour in _behaviours.ToArray())
			{
				if (!behaviour._destroyed && behaviour._onEnabled && behaviour._started)
					behaviour.Call("Update");
			}
			RunInvocations();
			foreach (Coroutine coroutine in _coroutines.ToArray())
			{
				if (coroutine.Ready)
					coroutine.Step();
			}
			_coroutines.RemoveAll(c => c._done);
			foreach (GameObject go in _sceneObjects.ToArray())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (Component component in go._components.ToArray())
				{
					if (component is Animation animation)
						animation.Advance(Time.deltaTime);
					else if (component is AudioSource audio)
						audio.Advance(deltaSeconds);
				}
			}
			RunDestroys();
			Input._previous = Input._current.Copy();
			Time.EndFrame();
		}

		static void RunPendingStarts()
		{
			while (_pendingStart.Count > 0)
			{
				MonoBehaviour[] batch = _pendingStart.ToArray();
				_pendingStart.Clear();
				foreach (MonoBehaviour behaviour in batch)
				{
					if (behaviour._destroyed || !behaviour._onEnabled || behaviour._started)
						continue;
					behaviour._started = true;
					behaviour.Call("Start");
				}
			}
		}

		static void RunInvocations()
		{
			foreach (MonoBehaviour.Invocation invocation in _invocations.ToArray())
			{
				if (invocation._cancelled || invocation._due > Time.time)
					continue;
				if (invocation._owner._destroyed)
				{
					invocation._cancelled = true;
					continue;
				}
				if (invocation._repeatRate > 0f)
					invocation._due += invocation._repeatRate;
				else
					invocation._cancelled = true;
				invocation._owner.Fire(invocation._methodName);
			}
			_invocations.RemoveAll(i => i._cancelled);
		}

		static void RunDestroys()
		{
			while (true)
			{
				KeyValuePair<Object, float>[] due = _pendingDestroy.Where(p => p.Value <= Time.time).ToArray();
				if (due.Length == 0)
					return;
				_pendingDestroy.RemoveAll(p => p.Value <= Time.time);
				foreach (KeyValuePair<Object, float> pair in due)
					Object.DestroyNow(pair.Key);
			}
		}
		#endregion
	}
}
