// Part of the plain stand-in for the Unity engine: PlayerPrefs, kept in PlayerPrefs.json under Application.persistentDataPath.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// File format: {"ints": {"key": 1}, "floats": {"key": 0.5}, "strings": {"key": "text"}}. Read lazily (again
	/// when the data path changes), written through on every change.
	/// </summary>
	public static class PlayerPrefs
	{
		#region Store
		sealed class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}

		static Store _store;
		static string _storePath;

		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Store Current
		{
			get
			{
				string path = FilePath;
				if (_store == null || path != _storePath)
				{
					_storePath = path;
					_store = File.Exists(path) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(path)) ?? new Store() : new Store();
				}
				return _store;
			}
		}

		static void Write()
		{
			File.WriteAllText(_storePath, JsonSerializer.Serialize(_store, new JsonSerializerOptions { WriteIndented = true }));
		}

		internal static void ClearCache()
		{
			_store = null;
			_storePath = null;
		}

		/// <summary>A key holds one value of one type; setting it drops a value of another type.</summary>
		static void Remove(Store store, string key)
		{
			store.ints.Remove(key);
			store.floats.Remove(key);
			store.strings.Remove(key);
		}
		#endregion

		#region Get
		public static int GetInt(string key) { return GetInt(key, 0); }
		public static int GetInt(string key, int defaultValue) { return Current.ints.TryGetValue(key, out int v) ? v : defaultValue; }
		public static float GetFloat(string key) { return GetFloat(key, 0f); }
		public static float GetFloat(string key, float defaultValue) { return Current.floats.TryGetValue(key, out float v) ? v : defaultValue; }
		public static string GetString(string key) { return GetString(key, ""); }
		public static string GetString(string key, string defaultValue) { return Current.strings.TryGetValue(key, out string v) ? v : defaultValue; }

		public static bool HasKey(string key)
		{
			Store store = Current;
			return store.ints.ContainsKey(key) || store.floats.ContainsKey(key) || store.strings.ContainsKey(key);
		}
		#endregion

		#region Set
		public static void SetInt(string key, int value)
		{
			Store store = Current;
			Remove(store, key);
			store.ints[key] = value;
			Write();
		}

		public static void SetFloat(string key, float value)
		{
			Store store = Current;
			Remove(store, key);
			store.floats[key] = value;
			Write();
		}

		public static void SetString(string key, string value)
		{
			Store store = Current;
			Remove(store, key);
			store.strings[key] = value;
			Write();
		}

		public static void DeleteKey(string key)
		{
			Remove(Current, key);
			Write();
		}

		public static void DeleteAll()
		{
			_store = new Store();
			_storePath = FilePath;
			Write();
		}

		/// <summary>Every change is already on disk; this writes the file once more.</summary>
		public static void Save()
		{
			if (Current != null)
				Write();
		}
		#endregion
	}
}
