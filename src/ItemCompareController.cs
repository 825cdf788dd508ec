/*
 * Compares an equipped item with a store item on two cards made from one prefab. Init spawns both
 * cards under their pivots, stores the data, logs the pair through FlurryManager and sets _fill.
 * The next Update shows the window and fills both cards once, so Init must come first. The close
 * button only raises EventCloseCompare; hiding the view is left to that handler.
 */
using System;
using UnityEngine;

public class ItemCompareController : MonoBehaviour
{
	public Transform _equippedCardPivot;
	public Transform _storeCardPivot;
	public GameObject _cardPrefab;
	public GameObject _window;
	public UIButton _btnClose;
	public Action EventCloseCompare;
	
	
	// For Spawning the compared items
	bool _fill;
	
	ItemData _equippedItem;
	StoreData _storeItem;
	PlayerProfile _playerProfile;
	
	ItemCardController _equippedCard;
	ItemCardController _storeCard;
	public ItemCardController StoreCard
	{
		get { return _storeCard; }
		set { _storeCard = value; }
	}
	
	/// <summary>
	/// Hides the window's renderers at startup so nothing shows before the data is filled.
	/// </summary>
	public void Awake()
	{
		if (_btnClose != null)
			_btnClose.AddInputDelegate(OnClose);
		if (_window != null)
			SetWindowVisible(false);
	}
	
	/// <summary>
	/// Each call creates two new cards and does not remove earlier ones.
	/// </summary>
	public void Init(ItemData equippedItem, StoreData storeItem, PlayerProfile playerProfile)
	{
		FlurryManager.Instance.StoreItemCompare (equippedItem, storeItem);
		
		GameObject equippedCardInst = GameObject.Instantiate(_cardPrefab) as GameObject;
		equippedCardInst.transform.parent = _equippedCardPivot;
		_equippedCard = equippedCardInst.GetComponent<ItemCardController>();
		Utils.ResetXform(_equippedCard.transform);
		
		GameObject storeCardInst = GameObject.Instantiate(_cardPrefab) as GameObject;
		storeCardInst.transform.parent = _storeCardPivot;
		_storeCard = storeCardInst.GetComponent<ItemCardController>();
		Utils.ResetXform(_storeCard.transform);
		
		_equippedItem = equippedItem;
		_storeItem = storeItem;
		_playerProfile = playerProfile;
		_fill = true;
	}
	
	public void OnClose(ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP )
		{
			if (EventCloseCompare != null)
				EventCloseCompare();
		}
	}
	
	#region Helper Methods
	/// <summary>
	/// Passing true includes inactive children, so renderers under disabled objects are toggled as
	/// well.
	/// </summary>
	private void SetWindowVisible(bool visible)
	{
		Renderer[] rendererList = _window.GetComponentsInChildren<Renderer>(true);
		for (int i=0; i<rendererList.Length; ++i)
		{
			rendererList[i].enabled = visible;
		}
	}
	#endregion
	
	#region Unity Namesake Methods
	/// <summary>
	/// The cards are filled on the first frame after Init rather than inside Init.
	/// </summary>
	public void Update()
	{
		if (_fill)
		{
			_fill = false;
			if (_window != null)
				SetWindowVisible(true);
			
			// Fill the data and stand alone first the equipped card
			_equippedCard.FillData(_equippedItem, _playerProfile);
			_equippedCard.StandaloneCard();
			
			// Fill the data and stand alone the 'store' card (which is actually user's dragged item)
			_storeCard.FillData(_storeItem, _playerProfile, false);
			_storeCard.StandaloneCard();
		}
	}
	#endregion
}
