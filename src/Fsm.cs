/// <summary>
/// Finite state machine owned by T. SetState switches at once; SetNextState is applied at the start of
/// the next Update. States are plain C# objects, compared by reference.
/// </summary>
public class Fsm<T>
{
	public class StateBase
	{
		protected T _owner;
		protected Fsm<T> _fsm;

		public virtual void Init(T owner, Fsm<T> fsm)
		{
			_owner = owner;
			_fsm = fsm;
		}

		public virtual void OnEnterState()
		{
		}

		public virtual void OnExitState()
		{
		}

		public virtual void Update()
		{
		}

		#region Object helpers
		protected static UnityEngine.Object Instantiate(UnityEngine.Object original)
		{
			return UnityEngine.Object.Instantiate(original);
		}

		protected static void Destroy(UnityEngine.Object obj)
		{
			UnityEngine.Object.Destroy(obj);
		}
		#endregion
	}

	private StateBase _currentState;
	private StateBase _previousState;
	private StateBase _nextState;

	#region Properties
	public StateBase CurrentState
	{
		get { return _currentState; }
	}

	public StateBase PreviousState
	{
		get { return _previousState; }
	}
	#endregion

	public Fsm(T owner, StateBase[] states, StateBase initial)
	{
		foreach (StateBase state in states)
		{
			state.Init(owner, this);
		}
		SetState(initial);
	}

	/// <summary>
	/// Leaves the current state and enters the new one now. Setting the current state again changes nothing.
	/// </summary>
	public void SetState(StateBase state)
	{
		_nextState = null;
		if (state == _currentState)
		{
			return;
		}
		if (_currentState != null)
		{
			_currentState.OnExitState();
		}
		_previousState = _currentState;
		_currentState = state;
		if (_currentState != null)
		{
			_currentState.OnEnterState();
		}
	}

	/// <summary>
	/// Remembers the state to switch to on the next Update; the last call wins.
	/// </summary>
	public void SetNextState(StateBase state)
	{
		_nextState = state;
	}

	public void Update()
	{
		if (_nextState != null)
		{
			SetState(_nextState);
		}
		if (_currentState != null)
		{
			_currentState.Update();
		}
	}
}
