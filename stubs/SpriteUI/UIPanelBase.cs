// Part of the plain stand-in for the sprite UI toolkit: panel transitions timed on the engine's unscaled clock.
using UnityEngine;

public class UIPanelBase : MonoBehaviour
{
	public delegate void TransitionCompleteDelegate(UIPanelBase panel, EZTransition transition);

	public delegate void PanelDelegate(UIPanelBase panel);

	#region Fields
	public EZTransitionList transitions = new EZTransitionList();

	private TransitionCompleteDelegate _tempTransitionDelegate;
	private PanelDelegate _dismissDelegate;
	private EZTransition _transition;
	private bool _dismissing;
	private float _endTime;
	#endregion

	#region Properties
	public EZTransitionList Transitions
	{
		get { return transitions; }
	}

	public bool IsTransitioning
	{
		get { return _transition != null; }
	}
	#endregion

	#region Methods
	/// <summary>Called once, when the next transition of this panel ends.</summary>
	public void AddTempTransitionDelegate(TransitionCompleteDelegate del)
	{
		_tempTransitionDelegate += del;
	}

	public void RemoveDismissDelegate(PanelDelegate del)
	{
		_dismissDelegate -= del;
	}

	public void BringIn()
	{
		StartTransition(UIPanelManager.SHOW_MODE.BringInForward);
	}

	public void Dismiss()
	{
		StartTransition(UIPanelManager.SHOW_MODE.DismissForward);
	}

	/// <summary>
	/// A bring-in activates the panel at once; a dismiss deactivates it when the transition ends.
	/// A transition started over a running one replaces it.
	/// </summary>
	public void StartTransition(UIPanelManager.SHOW_MODE mode)
	{
		_transition = transitions.list[(int)mode];
		_dismissing = mode == UIPanelManager.SHOW_MODE.DismissForward;
		_endTime = Time.realtimeSinceStartup + _transition.Duration;
		if (!_dismissing)
		{
			gameObject.SetActive(true);
		}
	}

	protected void Update()
	{
		if (_transition == null)
		{
			return;
		}
		if (Time.realtimeSinceStartup < _endTime)
		{
			return;
		}
		EZTransition finished = _transition;
		_transition = null;
		if (_dismissing)
		{
			gameObject.SetActive(false);
			if (_dismissDelegate != null)
			{
				_dismissDelegate(this);
			}
		}
		TransitionCompleteDelegate temp = _tempTransitionDelegate;
		_tempTransitionDelegate = null;
		if (temp != null)
		{
			temp(this, finished);
		}
	}
	#endregion
}
