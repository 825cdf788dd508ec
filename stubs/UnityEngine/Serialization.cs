// Part of the plain stand-in for the Unity engine: which fields the engine serializes, deep copies of them, and type lookup by name.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	/// <summary>
	/// The serialized fields of a type: public ones not marked [NonSerialized] and [SerializeField] ones, of a type
	/// the engine can serialize, base class fields first, stopping at UnityEngine.Object.
	/// </summary>
	internal static class SerializedData
	{
		static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

		internal static FieldInfo[] Fields(Type type)
		{
			lock (_fields)
			{
				if (_fields.TryGetValue(type, out FieldInfo[] known))
					return known;
				var chain = new List<Type>();
				for (Type t = type; t != null && t != typeof(Object) && t != typeof(object) && t != typeof(ValueType); t = t.BaseType)
					chain.Insert(0, t);
				var result = new List<FieldInfo>();
				foreach (Type t in chain)
				{
					foreach (FieldInfo field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					{
						bool marked = field.IsDefined(typeof(SerializeField), true);
						bool visible = field.IsPublic && !field.IsDefined(typeof(NonSerializedAttribute), false) && !field.IsInitOnly;
						if ((marked || visible) && IsSerializable(field.FieldType))
							result.Add(field);
					}
				}
				return _fields[type] = result.ToArray();
			}
		}

		internal static FieldInfo Field(Type type, string key)
		{
			FieldInfo[] fields = Fields(type);
			return fields.LastOrDefault(f => f.Name == key) ?? fields.LastOrDefault(f => f.Name == "_" + key);
		}

		internal static bool IsSerializable(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t))
				return true;
			if (t.IsArray)
				return t.GetArrayRank() == 1 && !t.GetElementType().IsArray && IsSerializable(t.GetElementType());
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return IsSerializable(t.GetGenericArguments()[0]);
			return !t.IsAbstract && !t.IsGenericTypeDefinition && t.IsDefined(typeof(SerializableAttribute), false)
				&& t.Assembly != typeof(object).Assembly && !typeof(Delegate).IsAssignableFrom(t);
		}

		internal static object CreateBlank(Type t)
		{
			if (t.IsValueType || t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(t, true);
			return RuntimeHelpers.GetUninitializedObject(t);
		}

		#region Deep copy
		internal static void CopyFields(object source, object target, Dictionary<Object, Object> map)
		{
			foreach (FieldInfo field in Fields(source.GetType()))
				field.SetValue(target, CopyValue(field.GetValue(source), map));
		}

		/// <summary>
		/// Engine objects are kept (or remapped to their copy when inside the copied tree); plain data is copied.
		/// </summary>
		internal static object CopyValue(object value, Dictionary<Object, Object> map)
		{
			// A null field stays null in the copy, while Unity's serializer has no null for plain
			// [Serializable] class fields and gives such a field a new default instance.
			if (value == null)
				return null;
			if (value is Object obj)
				return map.TryGetValue(obj, out Object mapped) ? mapped : obj;
			Type t = value.GetType();
			if (t.IsPrimitive || t.IsEnum || value is string)
				return value;
			if (value is Array array)
			{
				Array copy = Array.CreateInstance(t.GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++)
					copy.SetValue(CopyValue(array.GetValue(i), map), i);
				return copy;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(t);
				foreach (object item in (IList)value)
					copy.Add(CopyValue(item, map));
				return copy;
			}
			object blank = CreateBlank(t);
			CopyFields(value, blank, map);
			return blank;
		}
		#endregion
	}

	/// <summary>
	/// Finds engine and game types by simple name ("ItemData", or "Outer+Inner" for a nested one) across the
	/// loaded assemblies that build on this one.
	/// </summary>
	internal static class TypeFinder
	{
		static readonly Dictionary<string, List<Type>> _byName = new Dictionary<string, List<Type>>();
		static int _assemblyCount;

		internal static Type Find(string name, Type baseType)
		{
			lock (_byName)
			{
				for (int pass = 0; pass < 2; pass++)
				{
					if (_byName.TryGetValue(name, out List<Type> types))
					{
						Type match = types.FirstOrDefault(t => baseType.IsAssignableFrom(t));
						if (match != null)
							return match;
					}
					Assembly[] assemblies = AppDomain.CurrentDomain.GetAssemblies();
					if (assemblies.Length == _assemblyCount)
						return null;
					_assemblyCount = assemblies.Length;
					_byName.Clear();
					string self = typeof(Object).Assembly.GetName().Name;
					foreach (Assembly assembly in assemblies)
					{
						if (assembly != typeof(Object).Assembly && !assembly.GetReferencedAssemblies().Any(n => n.Name == self))
							continue;
						foreach (Type t in LoadableTypes(assembly))
						{
							string key = t.FullName.Substring(t.Namespace == null ? 0 : t.Namespace.Length + 1);
							foreach (string k in t.IsNested ? new[] { key } : new[] { key, t.Name }.Distinct())
							{
								if (!_byName.TryGetValue(k, out List<Type> list))
									_byName[k] = list = new List<Type>();
								list.Add(t);
							}
						}
					}
				}
				return null;
			}
		}

		static IEnumerable<Type> LoadableTypes(Assembly assembly)
		{
			try
			{
				return assembly.GetTypes();
			}
			catch (ReflectionTypeLoadException e)
			{
				return e.Types.Where(t => t != null);
			}
		}
	}
}
