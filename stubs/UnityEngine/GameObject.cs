// Part of the plain stand-in for the Unity engine: GameObject, its components, activation, lookup and messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		#region Fields
		internal readonly List<Component> _components = new List<Component>();
		readonly Transform _transform;
		internal bool _activeSelf = true;
		internal bool _isAsset;
		internal bool _dontDestroy;
		#endregion

		#region Construction
		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name) : this(name, false)
		{
			EngineHost._sceneObjects.Add(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type type in components)
				AddComponent(type);
		}

		/// <summary>
		/// An asset object (prefab part or copy under construction): not in the scene, no lifecycle.
		/// </summary>
		internal GameObject(string name, bool asset)
		{
			this.name = name;
			_isAsset = asset;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
		}

		/// <summary>
		/// Turns an asset tree into live scene objects, then runs Awake/OnEnable over it.
		/// </summary>
		internal void MakeLive()
		{
			foreach (Transform t in transform.GetComponentsInChildren<Transform>(true))
			{
				t.gameObject._isAsset = false;
				EngineHost._sceneObjects.Add(t.gameObject);
			}
			RefreshTree();
		}
		#endregion

		#region Properties
		public Transform transform { get { return _transform; } }
		public GameObject gameObject { get { return this; } }
		public string tag { get; set; } = "Untagged";
		public int layer { get; set; }
		public bool activeSelf { get { return _activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				Transform parent = _transform.parent;
				return !_destroyed && _activeSelf && (parent == null || parent.gameObject.activeInHierarchy);
			}
		}

		public bool active
		{
			get { return activeInHierarchy; }
			set { SetActive(value); }
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }
		#endregion

		#region Activation
		public void SetActive(bool value)
		{
			if (_activeSelf == value)
				return;
			_activeSelf = value;
			RefreshTree();
		}

		public void SetActiveRecursively(bool state)
		{
			foreach (Transform t in transform.GetComponentsInChildren<Transform>(true))
				t.gameObject._activeSelf = state;
			RefreshTree();
		}

		/// <summary>
		/// Brings every component under this object in line with its activation (Awake, OnEnable, OnDisable).
		/// </summary>
		internal void RefreshTree()
		{
			if (_isAsset || _destroyed)
				return;
			foreach (Component component in _components.ToArray())
				component.Refresh();
			foreach (Transform child in transform)
				child.gameObject.RefreshTree();
		}

		internal void Teardown()
		{
			foreach (Component component in _components.ToArray())
				component.Teardown();
			foreach (Transform child in transform)
				child.gameObject.Teardown();
			_destroyed = true;
			EngineHost._sceneObjects.Remove(this);
		}
		#endregion

		#region Components
		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(string className)
		{
			Type type = TypeFinder.Find(className, typeof(Component));
			if (type == null)
			{
				Debug.LogError("AddComponent: no component type named " + className);
				return null;
			}
			return AddComponent(type);
		}

		public Component AddComponent(Type componentType)
		{
			Component component = AttachNew(componentType);
			if (!_isAsset)
				component.Refresh();
			return component;
		}

		/// <summary>
		/// Creates and attaches a component (and those it requires) without running any of its messages.
		/// </summary>
		internal Component AttachNew(Type componentType)
		{
			if (componentType == typeof(Transform))
				return _transform;
			foreach (RequireComponent required in componentType.GetCustomAttributes(typeof(RequireComponent), true))
			{
				if (GetComponent(required._requiredType) == null)
					AddComponent(required._requiredType);
			}
			var component = (Component)Activator.CreateInstance(componentType, true);
			component._gameObject = this;
			_components.Add(component);
			return component;
		}

		public T GetComponent<T>()
		{
			foreach (Component component in _components)
			{
				if (component is T found)
					return found;
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			return _components.FirstOrDefault(c => type.IsInstanceOfType(c));
		}

		/// <summary>
		/// The first component whose class (or a base class) has this simple name.
		/// </summary>
		public Component GetComponent(string type)
		{
			foreach (Component component in _components)
			{
				for (Type t = component.GetType(); t != null; t = t.BaseType)
				{
					if (t.Name == type)
						return component;
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			return _components.OfType<T>().ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentsInChildren<T>(false).FirstOrDefault();
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		/// <summary>
		/// Depth first over this object and its descendants; inactive objects are skipped unless includeInactive.
		/// </summary>
		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			var found = new List<T>();
			if (includeInactive || activeInHierarchy)
				Collect(this, includeInactive, found);
			return found.ToArray();
		}

		static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
		{
			found.AddRange(go._components.OfType<T>());
			foreach (Transform child in go._transform._children)
			{
				if (includeInactive || child.gameObject._activeSelf)
					Collect(child.gameObject, includeInactive, found);
			}
		}
		#endregion

		#region Messages
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Deliver(new[] { this }, methodName, value, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			Deliver(new[] { this }, methodName, null, options);
		}

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			Deliver(GetComponentsInChildren<Transform>(false).Select(t => t.gameObject), methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			var chain = new List<GameObject>();
			for (Transform t = transform; t != null; t = t.parent)
				chain.Add(t.gameObject);
			Deliver(chain, methodName, value, options);
		}

		/// <summary>
		/// Calls the named method on every script of the given active objects; logs an error when none has it and a
		/// receiver is required.
		/// </summary>
		static void Deliver(IEnumerable<GameObject> targets, string methodName, object value, SendMessageOptions options)
		{
			bool received = false;
			foreach (GameObject go in targets.ToArray())
			{
				if (!go.activeInHierarchy)
					continue;
				foreach (MonoBehaviour behaviour in go._components.OfType<MonoBehaviour>().ToArray())
					received |= behaviour.Receive(methodName, value);
			}
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		#endregion

		#region Find
		/// <summary>
		/// The first active scene object with this name, or, for a path "A/B/C", the active object B/C under an object A.
		/// </summary>
		public static GameObject Find(string name)
		{
			bool rootOnly = name.StartsWith("/");
			string path = name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			foreach (GameObject go in EngineHost._sceneObjects.ToArray())
			{
				if (go.name != first || !go.activeInHierarchy || (rootOnly && go.transform.parent != null))
					continue;
				Transform found = slash < 0 ? go.transform : go.transform.Find(path.Substring(slash + 1));
				if (found != null && found.gameObject.activeInHierarchy)
					return found.gameObject;
			}
			return null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return EngineHost._sceneObjects.FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
		}
		#endregion
	}
}
