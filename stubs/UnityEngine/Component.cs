// Part of the plain stand-in for the Unity engine: Component (the part of a GameObject) and Behaviour (one that can be enabled).
using System;

namespace UnityEngine
{
	public class Component : Object
	{
		internal GameObject _gameObject;

		#region Properties
		public GameObject gameObject { get { return _gameObject; } }
		/// <summary>
		/// transform is null for a component that has no object, a case Unity does not have, since
		/// its components come from being added to a GameObject.
		/// </summary>
		public Transform transform { get { return _gameObject?.transform; } }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }

		internal override string GetName() { return _gameObject != null ? _gameObject.name : base.GetName(); }

		internal override void SetName(string value)
		{
			if (_gameObject != null)
				_gameObject.name = value;
			else
				base.SetName(value);
		}
		#endregion

		#region Components
		public T GetComponent<T>() { return _gameObject.GetComponent<T>(); }
		public Component GetComponent(Type type) { return _gameObject.GetComponent(type); }
		public Component GetComponent(string type) { return _gameObject.GetComponent(type); }
		public T[] GetComponents<T>() { return _gameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return _gameObject.GetComponentInChildren<T>(); }
		public T[] GetComponentsInChildren<T>() { return _gameObject.GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) { return _gameObject.GetComponentsInChildren<T>(includeInactive); }
		#endregion

		#region Messages
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			_gameObject.SendMessage(methodName, value, options);
		}

		public void SendMessage(string methodName, SendMessageOptions options) { _gameObject.SendMessage(methodName, options); }

		public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			_gameObject.BroadcastMessage(methodName, value, options);
		}

		public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			_gameObject.SendMessageUpwards(methodName, value, options);
		}
		#endregion

		#region Lifecycle
		/// <summary>
		/// Called whenever the activation of the object or the component may have changed.
		/// </summary>
		internal virtual void Refresh()
		{
		}

		/// <summary>
		/// Called when the component (or its object) is destroyed.
		/// </summary>
		internal virtual void Teardown()
		{
			_destroyed = true;
		}
		#endregion
	}

	public class Behaviour : Component
	{
		[SerializeField]
		internal bool _enabled = true;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				if (_enabled == value)
					return;
				_enabled = value;
				if (_gameObject != null && !_gameObject._isAsset)
					Refresh();
			}
		}
	}
}
