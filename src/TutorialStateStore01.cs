using UnityEngine;

/// <summary>
/// Points the player from the enemy selection screen to the store. Every button but the store's
/// is disabled, and the hint screen stays until the store is asked for.
/// </summary>
public class TutorialStateStore01 : TutorialManager.TutorialState {

	private bool _waitPlayerGoToStore;

	private Object _currentTutorialScreen;

	public override void OnEnterState()
	{
		InitTutorial();
	}

	public override void OnExitState()
	{
		FinishTutorial();
	}

	/* EVENTS */
	public void EnemySelectionGoToItemInStore(string itemId)
	{
		if(_waitPlayerGoToStore)
		{
			ProcessWaitPlayerGoToStore();
		}
	}

	/* INTROES */
	private void InitTutorial()
	{
		_owner.EnemySelectionControllerWrapper.DisableAllButtonsExceptStore();

		// Must be removed in FinishTutorial.
		_owner.EnemySelectionControllerWrapper.EventGoToItemInStore += EnemySelectionGoToItemInStore;

		// Needs the Store set to hold a screen at index 0.
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Store[0]);

		_waitPlayerGoToStore = true;
	}

	private void FinishTutorial()
	{
		_waitPlayerGoToStore = false;

		_owner.EnemySelectionControllerWrapper.EventGoToItemInStore -= EnemySelectionGoToItemInStore;

		if(_currentTutorialScreen != null)
		{
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
	}

	/* PROCESSORS */
	private void ProcessWaitPlayerGoToStore()
	{
		Destroy(_currentTutorialScreen);
		_currentTutorialScreen = null;

		_waitPlayerGoToStore = false;
	}
}
