// Part of the plain stand-in for the Unity engine: the base of every engine object, its lifetime, and ScriptableObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		#region Fields
		string _name = "";
		internal bool _destroyed;
		#endregion

		#region Name
		public string name
		{
			get { return GetName(); }
			set { SetName(value); }
		}

		internal virtual string GetName() { return _name; }

		internal virtual void SetName(string value) { _name = value; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }
		#endregion

		#region Comparison
		/// <summary>
		/// A destroyed object compares equal to null, as in the engine.
		/// </summary>
		public static bool operator ==(Object x, Object y)
		{
			bool xNull = x is null, yNull = y is null;
			if (xNull && yNull)
				return true;
			if (yNull)
				return x._destroyed;
			if (xNull)
				return y._destroyed;
			return ReferenceEquals(x, y);
		}

		public static bool operator !=(Object x, Object y) { return !(x == y); }

		public static implicit operator bool(Object exists) { return !(exists is null) && !exists._destroyed; }

		public override bool Equals(object other) { return other is Object o ? this == o : other == null && _destroyed; }

		public override int GetHashCode() { return base.GetHashCode(); }
		#endregion

		#region Instantiate
		public static T Instantiate<T>(T original) where T : Object
		{
			return (T)Clone(original, null, null);
		}

		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
		{
			return Clone(original, position, rotation);
		}

		/// <summary>
		/// Deep copy: a GameObject tree (with its components' serialized fields, references inside the tree remapped
		/// to the copies) becomes a live scene object whose Awake/OnEnable run once the whole copy is built; any other
		/// object is copied field by field.
		/// </summary>
		static Object Clone(Object original, Vector3? position, Quaternion? rotation)
		{
			if (!original)
				throw new ArgumentException("The Object you want to instantiate is null.");
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject root = original as GameObject ?? (original as Component)?.gameObject;
			if (root == null)
			{
				Object copy = original is ScriptableObject ? ScriptableObject.CreateInstance(original.GetType()) : (Object)Activator.CreateInstance(original.GetType(), true);
				map[original] = copy;
				SerializedData.CopyFields(original, copy, map);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			GameObject rootCopy = CopyTree(root, null, map);
			foreach (KeyValuePair<Object, Object> pair in map)
			{
				if (pair.Key is Component)
					SerializedData.CopyFields(pair.Key, pair.Value, map);
			}
			rootCopy.name = root.name + "(Clone)";
			if (position.HasValue)
				rootCopy.transform.position = position.Value;
			if (rotation.HasValue)
				rootCopy.transform.rotation = rotation.Value;
			rootCopy.MakeLive();
			return map[original];
		}

		static GameObject CopyTree(GameObject source, GameObject parent, Dictionary<Object, Object> map)
		{
			var copy = new GameObject(source.name, true);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copy._activeSelf = source._activeSelf;
			map[source] = copy;
			map[source.transform] = copy.transform;
			if (parent != null)
				copy.transform.SetParentRaw(parent.transform);
			foreach (Component component in source._components)
			{
				if (!(component is Transform))
					map[component] = copy.AttachNew(component.GetType());
			}
			foreach (Transform child in source.transform)
				CopyTree(child.gameObject, copy, map);
			return copy;
		}
		#endregion

		#region Destroy
		public static void Destroy(Object obj) { Destroy(obj, 0f); }

		/// <summary>
		/// Destroyed at the end of the frame once t seconds of scaled time have passed.
		/// </summary>
		public static void Destroy(Object obj, float t)
		{
			if (!(obj is null))
				EngineHost._pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
		}

		public static void DestroyObject(Object obj) { Destroy(obj, 0f); }

		public static void DestroyImmediate(Object obj) { DestroyNow(obj); }

		internal static void DestroyNow(Object obj)
		{
			if (obj is null || obj._destroyed)
				return;
			if (obj is GameObject go)
			{
				Transform parent = go.transform.parent;
				go.Teardown();
				if (parent != null)
					parent._children.Remove(go.transform);
			}
			else if (obj is Transform)
			{
				Debug.LogError("Destroying the Transform component is not allowed; destroy the GameObject instead.");
			}
			else if (obj is Component component)
			{
				component.Teardown();
				component._gameObject?._components.Remove(component);
			}
			else
			{
				// In this stub an object that is neither a GameObject nor a Component is only
				// marked destroyed, so a ScriptableObject gets no OnDisable or OnDestroy message,
				// unlike Unity, which sends both when it destroys one.
				obj._destroyed = true;
			}
		}

		public static void DontDestroyOnLoad(Object target)
		{
			GameObject go = target as GameObject ?? (target as Component)?.gameObject;
			if (go != null)
				go.transform.root.gameObject._dontDestroy = true;
		}
		#endregion

		#region Find
		public static Object FindObjectOfType(Type type)
		{
			foreach (GameObject go in EngineHost._sceneObjects.ToArray())
			{
				if (!go.activeInHierarchy)
					continue;
				if (type.IsInstanceOfType(go))
					return go;
				foreach (Component component in go._components)
				{
					if (type.IsInstanceOfType(component))
						return component;
				}
			}
			return null;
		}
		#endregion
	}

	public class ScriptableObject : Object
	{
		public static T CreateInstance<T>() where T : ScriptableObject
		{
			return (T)CreateInstance(typeof(T));
		}

		public static ScriptableObject CreateInstance(Type type)
		{
			// This stub only runs the type's constructor, so no Awake or OnEnable message reaches
			// the new ScriptableObject, unlike Unity, which calls both when CreateInstance makes
			// one.
			return (ScriptableObject)Activator.CreateInstance(type, true);
		}

		public static ScriptableObject CreateInstance(string className)
		{
			Type type = TypeFinder.Find(className, typeof(ScriptableObject));
			if (type == null)
			{
				Debug.LogError("ScriptableObject.CreateInstance: no type named " + className);
				return null;
			}
			return CreateInstance(type);
		}
	}
}
