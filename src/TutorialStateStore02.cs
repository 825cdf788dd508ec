using UnityEngine;

/// <summary>
/// Guides the purchase of the store tutorial item. The store opens on that item; once it is
/// bought the store tutorial is marked finished and saved, and a last screen waits for a tap.
/// </summary>
public class TutorialStateStore02 : TutorialManager.TutorialState {

	private bool _waitPlayerBuyItem;
	private bool _waitTapAfterItemBought;

	private float _tapToContinueTimer;

	private Object _currentTutorialScreen;

	private float _afterItemBoughtTapIgnoreTime = 1.0f;

	/// <summary>
	/// Id of the item the store tutorial has the player buy. Owning it skips the store tutorial.
	/// </summary>
	private string _storeItemId = "TutorialStoreItem";
	public string StoreItemId
	{
		get { return _storeItemId; }
	}

	public override void OnEnterState()
	{
		InitTutorial();
	}

	public override void OnExitState()
	{
		FinishTutorial();
	}

	public override void Update()
	{
		if(_waitTapAfterItemBought)
		{
			ProcessWaitTapAfterItemBought();
		}
	}

	/* EVENTS */
	public void StoreBuyProcessCompleted(StoreData storeData, BuyHelper.BuyResult result)
	{
		if(_waitPlayerBuyItem)
		{
			ProcessWaitPlayerBuyItem(storeData, result);
		}
	}

	/* INTROES */
	/// <summary>
	/// The initial item only takes effect if this runs before the store's Start.
	/// </summary>
	private void InitTutorial()
	{
		_owner.StoreControllerWrapper.SetInitialItem(StoreItemId);

		// Must be removed in FinishTutorial.
		_owner.StoreControllerWrapper.BuyHelperWrapper.EventBuyProcessCompleted += StoreBuyProcessCompleted;

		// Needs the Store set to hold screens at indexes 1 and 2. Index 0 belongs to the enemy
		// selection step.
		_currentTutorialScreen = Instantiate(_owner.TutorialData.Store[1]);

		_waitPlayerBuyItem = true;
	}

	private void FinishTutorial()
	{
		_waitPlayerBuyItem = false;
		_waitTapAfterItemBought = false;

		_owner.StoreControllerWrapper.BuyHelperWrapper.EventBuyProcessCompleted -= StoreBuyProcessCompleted;

		_tapToContinueTimer = 0.0f;

		if(_currentTutorialScreen != null)
		{
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;
		}
	}

	/* PROCESSORS */
	/// <summary>
	/// Only a successful purchase of the tutorial item advances; other purchases and failures
	/// leave the hint in place.
	/// </summary>
	private void ProcessWaitPlayerBuyItem(StoreData storeData, BuyHelper.BuyResult result)
	{
		if(result == BuyHelper.BuyResult.Success && storeData.ItemData.Id == StoreItemId)
		{
			_owner.FinishedStoreTutorial = true;
			GameManager.Instance.SaveImmediately();

			_tapToContinueTimer = _afterItemBoughtTapIgnoreTime;

			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = Instantiate(_owner.TutorialData.Store[2]);

			_waitPlayerBuyItem = false;
			_waitTapAfterItemBought = true;
		}
	}

	private void ProcessWaitTapAfterItemBought()
	{
		if(Time.timeScale > 0.0f)
		{
			_tapToContinueTimer -= Time.deltaTime / Time.timeScale;
		}
		if(_tapToContinueTimer <= 0 && Input.anyKey)
		{
			Destroy(_currentTutorialScreen);
			_currentTutorialScreen = null;

			_waitTapAfterItemBought = false;
		}
	}
}
