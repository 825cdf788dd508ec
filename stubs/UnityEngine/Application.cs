// Part of the plain stand-in for the Unity engine: Application (platform, data folder, level loading) and Debug (writes to stdout).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum RuntimePlatform
	{
		IPhonePlayer = 8,
		Android = 11
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2
	}

	public static class Application
	{
		static string _persistentDataPath;

		/// <summary>The folder the host set (default ./PersistentData), created on demand.</summary>
		public static string persistentDataPath
		{
			get
			{
				string path = _persistentDataPath ?? Path.GetFullPath("PersistentData");
				Directory.CreateDirectory(path);
				return path;
			}
		}

		internal static void SetPersistentDataPath(string path)
		{
			_persistentDataPath = path == null ? null : Path.GetFullPath(path);
		}

		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }

		public static NetworkReachability internetReachability { get; internal set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

		public static string loadedLevelName { get; internal set; } = "";

		/// <summary>
		/// Destroys every scene root not kept by DontDestroyOnLoad at once, then runs the builder registered for the level.
		/// </summary>
		public static void LoadLevel(string name)
		{
			foreach (GameObject go in EngineHost._sceneObjects.ToArray().Where(g => g.transform.parent == null && !g._dontDestroy))
				Object.DestroyNow(go);
			loadedLevelName = name;
			if (EngineHost._scenes.TryGetValue(name, out Action builder))
				builder();
		}

		public static void Quit()
		{
			Debug.Log("Application.Quit");
		}

		public static void OpenURL(string url)
		{
			Debug.Log("Application.OpenURL: " + url);
		}
	}

	public static class Debug
	{
		public static void Log(object message) { Console.WriteLine(message); }
		public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
		public static void LogWarning(object message, Object context) { Console.WriteLine("Warning: " + message); }
		public static void LogError(object message) { Console.WriteLine("Error: " + message); }
	}
}
