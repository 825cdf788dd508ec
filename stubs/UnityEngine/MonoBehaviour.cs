// Part of the plain stand-in for the Unity engine: MonoBehaviour (script lifecycle, messages by name, coroutines, Invoke).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public enum SendMessageOptions
	{
		RequireReceiver = 0,
		DontRequireReceiver = 1
	}

	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal readonly float _seconds;

		public WaitForSeconds(float seconds)
		{
			_seconds = seconds;
		}
	}

	/// <summary>
	/// A running coroutine: a stack of enumerators (a yielded IEnumerator runs nested) and what it waits for.
	/// </summary>
	public sealed class Coroutine : YieldInstruction
	{
		#region Fields
		internal readonly MonoBehaviour _owner;
		internal readonly string _methodName;
		readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal bool _done;
		int _resumeAfterFrame;
		float _resumeAtTime;
		object _waitFor;
		#endregion

		internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			_owner = owner;
			_methodName = methodName;
			_stack.Push(routine);
		}

		internal bool Ready
		{
			get
			{
				if (_done || EngineHost._frame <= _resumeAfterFrame || Time.time < _resumeAtTime)
					return false;
				if (_waitFor is Coroutine other)
					return other._done;
				if (_waitFor is WWW www)
					return www.isDone;
				return true;
			}
		}

		/// <summary>
		/// Runs the coroutine up to its next yield and records what that yield waits for.
		/// </summary>
		internal void Step()
		{
			while (!_done)
			{
				if (_stack.Count == 0)
				{
					_done = true;
					return;
				}
				IEnumerator top = _stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (Exception e)
				{
					Debug.LogError(e.ToString());
					_done = true;
					return;
				}
				if (!moved)
				{
					_stack.Pop();
					continue;
				}
				object yielded = top.Current;
				_resumeAfterFrame = EngineHost._frame;
				_resumeAtTime = float.NegativeInfinity;
				_waitFor = null;
				if (yielded is IEnumerator nested)
				{
					_stack.Push(nested);
					continue;
				}
				if (yielded is WaitForSeconds wait)
					_resumeAtTime = Time.time + wait._seconds;
				else if (yielded is Coroutine || yielded is WWW)
					_waitFor = yielded;
				return;
			}
		}
	}

	public class MonoBehaviour : Behaviour
	{
		#region Fields
		internal bool _awoken;
		internal bool _onEnabled;
		internal bool _started;
		static readonly Dictionary<(Type, string), MethodInfo[]> _methods = new Dictionary<(Type, string), MethodInfo[]>();
		#endregion

		#region Lifecycle
		internal override void Refresh()
		{
			if (_destroyed || _gameObject == null || _gameObject._isAsset)
				return;
			bool live = _gameObject.activeInHierarchy;
			if (live && !_awoken)
			{
				_awoken = true;
				EngineHost._behaviours.Add(this);
				Call("Awake");
				if (_destroyed)
					return;
				live = _gameObject.activeInHierarchy;
			}
			bool on = live && _enabled;
			if (on && !_onEnabled)
			{
				_onEnabled = true;
				if (!_started && !EngineHost._pendingStart.Contains(this))
					EngineHost._pendingStart.Add(this);
				Call("OnEnable");
			}
			else if (!on && _onEnabled)
			{
				_onEnabled = false;
				Call("OnDisable");
			}
			if (!live)
				StopAllCoroutines();
		}

		internal override void Teardown()
		{
			if (_destroyed)
				return;
			if (_onEnabled && !EngineHost._resetting)
				Call("OnDisable");
			_onEnabled = false;
			StopAllCoroutines();
			CancelInvoke();
			if (_awoken)
				Call("OnDestroy");
			_destroyed = true;
			EngineHost._behaviours.Remove(this);
		}

		/// <summary>
		/// Calls a message method without arguments (a Start that returns IEnumerator runs as a coroutine).
		/// </summary>
		internal void Call(string message)
		{
			MethodInfo method = FindMethods(GetType(), message).FirstOrDefault(m => m.GetParameters().Length == 0);
			if (method == null)
				return;
			object result = Run(method, null);
			if (result is IEnumerator routine)
				StartCoroutine(routine);
		}

		internal void Call(string message, object argument)
		{
			MethodInfo method = FindMethods(GetType(), message).FirstOrDefault(m => m.GetParameters().Length == 1);
			if (method != null)
				Run(method, new[] { argument });
		}

		/// <summary>
		/// SendMessage delivery: the method with one parameter taking the value, else the one without; true if found.
		/// </summary>
		internal bool Receive(string methodName, object value)
		{
			MethodInfo[] methods = FindMethods(GetType(), methodName);
			MethodInfo withArg = methods.FirstOrDefault(m => m.GetParameters().Length == 1 && (value == null || m.GetParameters()[0].ParameterType.IsInstanceOfType(value)));
			MethodInfo withoutArg = methods.FirstOrDefault(m => m.GetParameters().Length == 0);
			MethodInfo method = value != null ? withArg ?? withoutArg : withoutArg ?? withArg;
			if (method == null)
				return false;
			object[] args = null;
			if (method.GetParameters().Length == 1)
			{
				Type parameterType = method.GetParameters()[0].ParameterType;
				args = new[] { value ?? (parameterType.IsValueType ? Activator.CreateInstance(parameterType) : null) };
			}
			Run(method, args);
			return true;
		}

		object Run(MethodInfo method, object[] args)
		{
			try
			{
				return method.Invoke(this, BindingFlags.DoNotWrapExceptions, null, args, null);
			}
			catch (Exception e)
			{
				Debug.LogError(e.ToString());
				return null;
			}
		}

		/// <summary>
		/// Methods of that name with at most one parameter, public or not, most derived class first.
		/// </summary>
		static MethodInfo[] FindMethods(Type type, string name)
		{
			lock (_methods)
			{
				if (_methods.TryGetValue((type, name), out MethodInfo[] known))
					return known;
				var found = new List<MethodInfo>();
				for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				{
					found.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
						.Where(m => m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition));
				}
				return _methods[(type, name)] = found.ToArray();
			}
		}
		#endregion

		#region Coroutines
		/// <summary>
		/// Runs the routine up to its first yield at once; the host resumes it on later frames.
		/// </summary>
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			return Begin(routine, null);
		}

		public Coroutine StartCoroutine(string methodName)
		{
			MethodInfo method = FindMethods(GetType(), methodName).FirstOrDefault(m => typeof(IEnumerator).IsAssignableFrom(m.ReturnType) && m.GetParameters().Length == 0);
			if (method == null)
			{
				Debug.LogError("Coroutine '" + methodName + "' couldn't be started!");
				return null;
			}
			return Begin((IEnumerator)Run(method, null), methodName);
		}

		Coroutine Begin(IEnumerator routine, string methodName)
		{
			if (routine == null)
				return null;
			if (_gameObject == null || !_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
				return null;
			}
			var coroutine = new Coroutine(this, routine, methodName);
			EngineHost._coroutines.Add(coroutine);
			coroutine.Step();
			return coroutine;
		}

		/// <summary>
		/// Stops only the coroutines that were started by this method name.
		/// </summary>
		public void StopCoroutine(string methodName)
		{
			StopWhere(c => c._methodName == methodName);
		}

		public void StopAllCoroutines()
		{
			StopWhere(c => true);
		}

		void StopWhere(Func<Coroutine, bool> match)
		{
			foreach (Coroutine coroutine in EngineHost._coroutines)
			{
				if (ReferenceEquals(coroutine._owner, this) && match(coroutine))
					coroutine._done = true;
			}
		}
		#endregion

		#region Invoke
		internal sealed class Invocation
		{
			internal MonoBehaviour _owner;
			internal string _methodName;
			internal float _due;
			internal float _repeatRate;
			internal bool _cancelled;
		}

		/// <summary>
		/// Calls the named method after time seconds of scaled time.
		/// </summary>
		public void Invoke(string methodName, float time)
		{
			InvokeRepeating(methodName, time, 0f);
		}

		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			EngineHost._invocations.Add(new Invocation { _owner = this, _methodName = methodName, _due = Time.time + time, _repeatRate = repeatRate });
		}

		public void CancelInvoke()
		{
			foreach (Invocation invocation in EngineHost._invocations.Where(i => ReferenceEquals(i._owner, this)))
				invocation._cancelled = true;
		}

		public void CancelInvoke(string methodName)
		{
			foreach (Invocation invocation in EngineHost._invocations.Where(i => ReferenceEquals(i._owner, this) && i._methodName == methodName))
				invocation._cancelled = true;
		}

		internal void Fire(string methodName)
		{
			MethodInfo method = FindMethods(GetType(), methodName).FirstOrDefault(m => m.GetParameters().Length == 0);
			if (method == null)
				Debug.LogError("Trying to Invoke method: " + GetType().Name + "." + methodName + " couldn't be called.");
			else
				Run(method, null);
		}
		#endregion
	}
}
