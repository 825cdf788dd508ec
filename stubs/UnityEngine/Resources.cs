// Part of the plain stand-in for the Unity engine: Resources, loading assets from JSON files, and the reader of that JSON.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
	/// <summary>
	/// An asset at Resources path P is the file &lt;ResourcesRoot&gt;/P.json, loaded once and cached by path.
	/// </summary>
	public static class Resources
	{
		#region Cache
		internal static string _root;
		static readonly Dictionary<string, Object> _assets = new Dictionary<string, Object>();
		static readonly Dictionary<string, Object> _placeholders = new Dictionary<string, Object>();

		internal static string Root { get { return _root ?? Path.Combine(AppContext.BaseDirectory, "Resources"); } }

		internal static void ClearCache()
		{
			_assets.Clear();
			_placeholders.Clear();
		}

		static string Normalize(string path) { return path.Replace('\\', '/').Trim('/'); }

		internal static void Register(string path, Object asset) { _assets[path] = asset; }
		#endregion

		#region Load
		public static Object Load(string path) { return Load(path, typeof(Object)); }

		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }

		/// <summary>
		/// The asset at path if it is of that type (a prefab asked for as a component type gives that component of
		/// its root); null when there is no such file.
		/// </summary>
		public static Object Load(string path, Type systemTypeInstance)
		{
			path = Normalize(path);
			if (!_assets.TryGetValue(path, out Object asset))
			{
				string file = Path.Combine(Root, path + ".json");
				if (!File.Exists(file))
					return null;
				asset = AssetReader.Read(file, path);
			}
			if (asset == null || systemTypeInstance.IsInstanceOfType(asset))
				return asset;
			if (asset is GameObject go && typeof(Component).IsAssignableFrom(systemTypeInstance))
				return go.GetComponent(systemTypeInstance);
			return null;
		}

		public static Object[] LoadAll(string path) { return LoadAll(path, typeof(Object)); }

		public static T[] LoadAll<T>(string path) where T : Object { return LoadAll(path, typeof(T)).Cast<T>().ToArray(); }

		/// <summary>Every asset of that type in the folder and its subfolders, in path order.</summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			string folder = Path.Combine(Root, Normalize(path));
			if (!Directory.Exists(folder))
				return new Object[0];
			return Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories)
				.Select(f => Path.GetRelativePath(Root, f).Replace('\\', '/'))
				.Select(f => f.Substring(0, f.Length - ".json".Length))
				.OrderBy(f => f, StringComparer.Ordinal)
				.Select(f => Load(f, systemTypeInstance))
				.Where(a => a != null)
				.ToArray();
		}

		/// <summary>
		/// The asset a field refers to: loaded when its file exists, else a blank placeholder of the field's type
		/// named after the path's last segment (one per path and type).
		/// </summary>
		internal static Object LoadForField(string path, Type fieldType)
		{
			path = Normalize(path);
			Object asset = Load(path, fieldType);
			if (asset != null)
				return asset;
			string key = path + "|" + fieldType.FullName;
			if (_placeholders.TryGetValue(key, out Object known))
				return known;
			string name = path.Substring(path.LastIndexOf('/') + 1);
			Object placeholder;
			if (fieldType == typeof(GameObject) || fieldType == typeof(Object))
				placeholder = new GameObject(name, true);
			else if (typeof(Component).IsAssignableFrom(fieldType))
				placeholder = new GameObject(name, true).AttachNew(fieldType);
			else if (typeof(ScriptableObject).IsAssignableFrom(fieldType))
				placeholder = ScriptableObject.CreateInstance(fieldType);
			else
				placeholder = (Object)Activator.CreateInstance(fieldType, true);
			placeholder.name = name;
			return _placeholders[key] = placeholder;
		}
		#endregion
	}

	/// <summary>
	/// Reads one asset file: {"type": "LevelTable", "_table": [...]} for a ScriptableObject (or other asset type), or
	/// a prefab {"type": "GameObject", "name", "tag", "layer", "active", "components": [{"type": "X", fields}], "children": [...]}.
	/// Keys are serialized field names (a leading "_" may be left out); a field of an engine object type holds a
	/// Resources path, or inside a prefab {"ref": "Child/Path"} ("" = the root).
	/// </summary>
	internal sealed class AssetReader
	{
		#region Fields
		static readonly JsonDocumentOptions _options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
		static readonly string[] _nodeKeys = { "type", "name", "tag", "layer", "active", "components", "children" };
		readonly string _path;
		GameObject _prefabRoot;
		#endregion

		AssetReader(string path)
		{
			_path = path;
		}

		internal static Object Read(string file, string path)
		{
			using (JsonDocument document = JsonDocument.Parse(File.ReadAllText(file), _options))
				return new AssetReader(path).ReadAsset(document.RootElement);
		}

		void Error(string message) { Debug.LogError("Resources '" + _path + "': " + message); }

		static string Text(JsonElement node, string key)
		{
			return node.TryGetProperty(key, out JsonElement value) && value.ValueKind == JsonValueKind.String ? value.GetString() : null;
		}

		#region Assets
		Object ReadAsset(JsonElement root)
		{
			string typeName = Text(root, "type");
			string name = Text(root, "name") ?? _path.Substring(_path.LastIndexOf('/') + 1);
			if (typeName == "GameObject")
			{
				var pending = new List<KeyValuePair<Component, JsonElement>>();
				_prefabRoot = BuildNode(root, null, pending);
				_prefabRoot.name = name;
				Resources.Register(_path, _prefabRoot);
				foreach (KeyValuePair<Component, JsonElement> pair in pending)
					Populate(pair.Key, pair.Value, "type");
				return _prefabRoot;
			}
			Type type = typeName == null ? null : TypeFinder.Find(typeName, typeof(Object));
			if (type == null || typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
			{
				Error("\"type\" must name a GameObject or an asset type, not '" + typeName + "'");
				return null;
			}
			Object asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type) : (Object)Activator.CreateInstance(type, true);
			asset.name = name;
			Resources.Register(_path, asset);
			Populate(asset, root, "type", "name");
			return asset;
		}

		/// <summary>
		/// Creates an asset GameObject with its components and children; their fields are filled in afterwards, once
		/// every node a {"ref"} may point to exists.
		/// </summary>
		GameObject BuildNode(JsonElement node, Transform parent, List<KeyValuePair<Component, JsonElement>> pending)
		{
			var go = new GameObject(Text(node, "name") ?? "GameObject", true);
			if (parent != null)
				go.transform.SetParentRaw(parent);
			foreach (JsonProperty property in node.EnumerateObject())
			{
				if (!_nodeKeys.Contains(property.Name))
					Error("unknown key '" + property.Name + "' on GameObject '" + go.name + "'");
			}
			if (Text(node, "tag") != null)
				go.tag = Text(node, "tag");
			if (node.TryGetProperty("layer", out JsonElement layer))
				go.layer = layer.GetInt32();
			if (node.TryGetProperty("active", out JsonElement active))
				go._activeSelf = active.GetBoolean();
			var claimed = new List<Component>();
			if (node.TryGetProperty("components", out JsonElement components))
			{
				foreach (JsonElement entry in components.EnumerateArray())
				{
					string typeName = Text(entry, "type");
					Type type = typeName == null ? null : TypeFinder.Find(typeName, typeof(Component));
					if (type == null || type.IsAbstract)
					{
						Error("no component type '" + typeName + "' on GameObject '" + go.name + "'");
						continue;
					}
					Component component = go._components.FirstOrDefault(c => c.GetType() == type && (c is Transform || !claimed.Contains(c))) ?? go.AttachNew(type);
					claimed.Add(component);
					pending.Add(new KeyValuePair<Component, JsonElement>(component, entry));
				}
			}
			if (node.TryGetProperty("children", out JsonElement children))
			{
				foreach (JsonElement child in children.EnumerateArray())
					BuildNode(child, go.transform, pending);
			}
			return go;
		}
		#endregion

		#region Values
		void Populate(object target, JsonElement node, params string[] skip)
		{
			if (node.ValueKind != JsonValueKind.Object)
			{
				Error("expected an object for " + target.GetType().Name);
				return;
			}
			foreach (JsonProperty property in node.EnumerateObject())
			{
				if (skip.Contains(property.Name))
					continue;
				FieldInfo field = SerializedData.Field(target.GetType(), property.Name);
				if (field == null)
				{
					Error(target.GetType().Name + " has no serialized field '" + property.Name + "'");
					continue;
				}
				try
				{
					field.SetValue(target, ReadValue(property.Value, field.FieldType));
				}
				catch (Exception e)
				{
					Error(target.GetType().Name + "." + field.Name + ": " + e.Message);
				}
			}
		}

		object ReadValue(JsonElement value, Type type)
		{
			if (value.ValueKind == JsonValueKind.Null)
				return type.IsValueType ? Activator.CreateInstance(type) : null;
			if (type == typeof(string))
				return value.GetString();
			if (type == typeof(bool))
				return value.GetBoolean();
			if (type.IsEnum)
				return value.ValueKind == JsonValueKind.String ? Enum.Parse(type, value.GetString()) : Enum.ToObject(type, value.GetInt64());
			if (type == typeof(float))
				return value.GetSingle();
			if (type == typeof(double))
				return value.GetDouble();
			if (type == typeof(int))
				return value.GetInt32();
			if (type == typeof(long))
				return value.GetInt64();
			if (type.IsPrimitive)
				return Convert.ChangeType(value.GetDecimal(), type);
			if (typeof(Object).IsAssignableFrom(type))
				return ReadReference(value, type);
			if (type.IsArray)
			{
				JsonElement[] items = value.EnumerateArray().ToArray();
				Array array = Array.CreateInstance(type.GetElementType(), items.Length);
				for (int i = 0; i < items.Length; i++)
					array.SetValue(ReadValue(items[i], type.GetElementType()), i);
				return array;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				var list = (System.Collections.IList)Activator.CreateInstance(type);
				foreach (JsonElement item in value.EnumerateArray())
					list.Add(ReadValue(item, type.GetGenericArguments()[0]));
				return list;
			}
			object result = type == typeof(Color) ? new Color(0f, 0f, 0f, 1f) : SerializedData.CreateBlank(type);
			Populate(result, value);
			return result;
		}

		/// <summary>
		/// A Resources path (loaded and shared, or a placeholder), or {"ref": "Child/Path"} to a node of this prefab.
		/// </summary>
		Object ReadReference(JsonElement value, Type type)
		{
			if (value.ValueKind == JsonValueKind.String)
				return Resources.LoadForField(value.GetString(), type);
			string path = value.ValueKind == JsonValueKind.Object ? Text(value, "ref") : null;
			if (path == null || _prefabRoot == null)
			{
				Error("a " + type.Name + " field takes a Resources path" + (_prefabRoot == null ? "" : " or {\"ref\": \"Child/Path\"}"));
				return null;
			}
			Transform node = path.Length == 0 ? _prefabRoot.transform : _prefabRoot.transform.Find(path);
			Object target = node == null ? null : type == typeof(GameObject) ? node.gameObject : (Object)node.gameObject.GetComponent(type);
			if (target == null)
				Error("{\"ref\": \"" + path + "\"} finds no " + type.Name + " in the prefab");
			return target;
		}
		#endregion
	}
}
