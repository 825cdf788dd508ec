/*
 * Drives the options screen, which has three parts. Radio tabs each fill one scroll list with a
 * single panel. Toggles are bound to SettingsManager flags. OK and back handling restores the
 * pause overlay. Start wires the input delegates, shows the settings panel after stripping its
 * social row, and syncs each toggle sprite to the stored setting. Every tab tap runs PrepareList
 * and then adds one panel container, so the list shows one panel at a time. Closing hides the
 * whole object and raises EventOptionsClose.
 */
using UnityEngine;
using System;

public class OptionsController : MonoBehaviour 
{
	public GameObject			_pauseOverlay;
	public GameObject			_settingList;
	public UIRadioBtn			_settingsButton;
	public UIRadioBtn			_helpButton;
	public UIRadioBtn			_comboButton;
	public UIRadioBtn			_creditsButton;
	public UIRadioBtn			_aboutButton;
	public UIButton				_bgMusicButton;
	public UIButton				_crowdButton;
	public UIButton				_soundButton;
	public UIButton				_contentButton;
	public UIButton				_intermissionButton;
	public UIButton				_communityButton;
	public UIButton				_friendsButton;
	public UIButton				_gameButton;
	public UIButton				_violenceButton;
	[TextId]
	public string				_onTextId;
	[TextId]
	public string				_offTextId;
	public PackedSprite			_bgMusicImage;
	public PackedSprite			_crowdImage;
	public PackedSprite			_soundImage;
	public PackedSprite			_intermissionImage;
	public PackedSprite			_communityImage;
	public PackedSprite			_friendsImage;
	public PackedSprite			_gameImage;
	public PackedSprite			_violenceImage;
	public UIButton				_okButton;
	public GameObject			_settingsPannelContent;
	public GameObject			_helpPannelContent;
	public GameObject			_creditsPannelContent;
	public GameObject			_aboutPannelContent;
	public GameObject			_comboContent;
	
	/// <summary>
	/// Invoked after the options object has been hidden, from both OnOk and BackKey; when it is
	/// null no one is notified.
	/// </summary>
	public Action				EventOptionsClose = null;
	
	// Use this for initialization
	void Start () 
	{
		_settingsButton.AddInputDelegate(OnSettings);
		_helpButton.AddInputDelegate(OnHelp);
		_creditsButton.AddInputDelegate(OnCredits);
		_aboutButton.AddInputDelegate(OnAbout);
		_okButton.AddInputDelegate(OnOk);
		_comboButton.AddInputDelegate(OnCombo);
		_bgMusicButton.AddInputDelegate(OnBgMusic);
		_crowdButton.AddInputDelegate(OnCrowdButton);
		_soundButton.AddInputDelegate(OnSoundButton);
		_contentButton.AddInputDelegate(OnContentButton);
		_intermissionButton.AddInputDelegate(OnIntermissionButton);
		_gameButton.AddInputDelegate(OnGameButton);
		_violenceButton.AddInputDelegate(OnViolenceButton);
		
		PrepareList();
		_settingsPannelContent.SetActiveRecursively(true);
		// Removes the social row and Divider1, then shifts the rows beneath them up, before the
		// panel is added to the list.
		RemoveItemInOptions("SocialTitle", 1);
		_settingList.GetComponent<UIScrollList>().AddItem(_settingsPannelContent.GetComponent<UIListItemContainer>());
		
		// The toggle buttons keep handling taps without drawing themselves; their paired
		// PackedSprite images show the on/off state through SwitchButton.
		DisableToggleRenderers();
		
		SwitchButton(_bgMusicImage, SettingsManager.Instance.BGMEnabled);
		SwitchButton(_crowdImage, SettingsManager.Instance.CrowdFeedback);
		SwitchButton(_soundImage, SettingsManager.Instance.SFXEnabled);
		SwitchButton(_intermissionImage, SettingsManager.Instance.BuyingConfirmation);
		SwitchButton(_gameImage, SettingsManager.Instance.PushNotificationsEnabled);
		SwitchButton(_violenceImage, SettingsManager.Instance.ViolenceEnabled);
	}
	
	private void DisableToggleRenderers()
	{
		Destroy(_bgMusicButton.gameObject.GetComponent<Renderer>());
		Destroy(_crowdButton.gameObject.GetComponent<Renderer>());
		Destroy(_soundButton.gameObject.GetComponent<Renderer>());
		Destroy(_intermissionButton.gameObject.GetComponent<Renderer>());
		Destroy(_gameButton.gameObject.GetComponent<Renderer>());
		Destroy(_violenceButton.gameObject.GetComponent<Renderer>());
	}
	
	/// <summary>
	/// The list holds one panel at a time, so item 0 is the panel currently shown, and it is
	/// deactivated before the list is cleared. ClearList gets false because the same panel
	/// containers are added again on later tab taps.
	/// </summary>
	private void PrepareList ()
	{
		_settingList.SetActiveRecursively(true);
		if (_settingList.GetComponent<UIScrollList>().Count > 0){
			_settingList.GetComponent<UIScrollList>().GetItem(0).gameObject.SetActiveRecursively(false);
		}
		_settingList.GetComponent<UIScrollList>().ClearList(false);
	}
	
	private void RemoveItemInOptions(string name, int divider)
	{
		UIListItemContainer container = _settingsPannelContent.GetComponent<UIListItemContainer>();
		
		// If the row is absent, the method returns before touching any divider, so a second call
		// with the same name does nothing.
		Transform child = container.transform.FindChild(name);
		if (child == null)
		{
			return;
		}
		container.RemoveChild(child.gameObject);
		// Detaching takes the object out of the hierarchy at once. Unity destroys objects only at
		// the end of the frame, so without this, FindChild and the child count below would still
		// see it.
		child.parent = null;
		DestroyObject(child.gameObject);
		
		child = container.transform.FindChild("Divider" + divider);
		Vector3 sepPos = child.localPosition;
		container.RemoveChild(child.gameObject);
		child.parent = null;
		DestroyObject(child.gameObject);
		
		Vector3 newSepPos = Vector3.zero;
		// Walks down to the nearest lower-numbered divider that still exists. With divider 1 the
		// loop body never runs, and newSepPos stays zero.
		while (--divider > 0)
		{
			child = container.transform.FindChild("Divider" + divider);
			if(child != null)
			{
				newSepPos = child.localPosition;
				break;
			}	
		}
		
		int count = container.transform.GetChildCount();
		for (int i = 0; i < count; ++i)
		{
			Transform t = container.transform.GetChild(i);
			// Rows below the removed divider move up by sepPos.y - newSepPos.y. Example: with the
			// removed divider at y -200 and the previous one at -120, a row at -300 moves to -220.
			// With no previous divider, a row at -300 below a divider at -150 moves to -150.
			if (t.localPosition.y < sepPos.y)
			{
				t.localPosition = new Vector3(t.localPosition.x, t.localPosition.y - sepPos.y + newSepPos.y, t.localPosition.z);
			}
		}
	}
	
	void OnSettings (ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			PrepareList();
			_settingsPannelContent.SetActiveRecursively(true);
			_settingList.GetComponent<UIScrollList>().AddItem(_settingsPannelContent.GetComponent<UIListItemContainer>());
		}
	}
	
	void OnHelp (ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			PrepareList();
			_helpPannelContent.SetActiveRecursively(true);
			_settingList.GetComponent<UIScrollList>().AddItem(_helpPannelContent.GetComponent<UIListItemContainer>());
		}
	}
	
	void OnCredits (ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			PrepareList();
			_creditsPannelContent.SetActiveRecursively(true);
			_settingList.GetComponent<UIScrollList>().AddItem(_creditsPannelContent.GetComponent<UIListItemContainer>());
		}
	}
	
	void OnAbout (ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			PrepareList();
			_aboutPannelContent.SetActiveRecursively(true);
			_settingList.GetComponent<UIScrollList>().AddItem(_aboutPannelContent.GetComponent<UIListItemContainer>());
		}
	}
	
	void OnCombo (ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			PrepareList();
			_comboContent.SetActiveRecursively(true);
			_settingList.GetComponent<UIScrollList>().AddItem(_comboContent.GetComponent<UIListItemContainer>());
		}
	}
	
	public void BackKey()
	{
		// While the options screen is hidden, a back key press does nothing here and
		// EventOptionsClose is not raised.
		if (!this.gameObject.active)
		{
			return;
		}
		
		if (_pauseOverlay != null)
		{
			// The pause overlay is optional. When it is set, it is reactivated with Pause cleared
			// before this screen hides itself, the same steps OnOk takes.
			_pauseOverlay.GetComponent<PauseOverlay>().Pause = false;
			_pauseOverlay.SetActiveRecursively(true);
		}
		
		gameObject.SetActiveRecursively(false);
		
		if (EventOptionsClose != null)
			EventOptionsClose();
	}
	
	void OnOk (ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			if (_pauseOverlay != null)
			{
				_pauseOverlay.GetComponent<PauseOverlay>().Pause = false;
				_pauseOverlay.SetActiveRecursively(true);
			}
			
			gameObject.SetActiveRecursively(false);
			
			if (EventOptionsClose != null)
				EventOptionsClose();
		}
	}
	
	/// <summary>
	/// Plays the sprite's On or Off animation and writes the matching text id into the first
	/// SpriteText under it. Each toggle handler calls this right after flipping its setting, so the
	/// image always follows the stored value.
	/// </summary>
	void SwitchButton(PackedSprite button, bool switchOn)
	{
		if (switchOn)
		{
			button.PlayAnim("On");
			SpriteText onText = button.gameObject.GetComponentInChildren< SpriteText >();
			onText.Text = _onTextId;
		}
		else
		{
			button.PlayAnim("Off");
			SpriteText offText = button.gameObject.GetComponentInChildren< SpriteText >();
			offText.Text = _offTextId;
		}
	}
	
	void OnBgMusic (ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SettingsManager.Instance.BGMEnabled = !SettingsManager.Instance.BGMEnabled;
			SwitchButton(_bgMusicImage, SettingsManager.Instance.BGMEnabled);
		}
	}
	
	void OnCrowdButton (ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SettingsManager.Instance.CrowdFeedback = !SettingsManager.Instance.CrowdFeedback;
			SwitchButton(_crowdImage, SettingsManager.Instance.CrowdFeedback);
		}
	}
	
	void OnSoundButton (ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SettingsManager.Instance.SFXEnabled = !SettingsManager.Instance.SFXEnabled;
			SwitchButton(_soundImage, SettingsManager.Instance.SFXEnabled);
		}
	}
	
	void OnContentButton (ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			PlayHavenManagerWrapper.Instance.ShowMoreGames("Options");
		}
	}
	
	void OnIntermissionButton (ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SettingsManager.Instance.BuyingConfirmation = !SettingsManager.Instance.BuyingConfirmation;
			SwitchButton(_intermissionImage, SettingsManager.Instance.BuyingConfirmation);
		}
	}
	
	void OnCommunityButton (ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
		}
	}
	
	void OnFriendsButton (ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
		}
	}
	
	void OnGameButton (ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SettingsManager.Instance.PushNotificationsEnabled = !SettingsManager.Instance.PushNotificationsEnabled;
			SwitchButton(_gameImage, SettingsManager.Instance.PushNotificationsEnabled);
			// Remote push registration and local notifications both follow this one flag;
			// Etcetera2ManagerWrapper also checks it before scheduling reminders on pause.
			if (SettingsManager.Instance.PushNotificationsEnabled)
			{
				PushNotificationManager.Instance.RegisterForPushNotification();
			}
			else
			{
				PushNotificationManager.Instance.UnRegisterForPushNotification();
			}
			CLocalNotification.ToggleEnable(SettingsManager.Instance.PushNotificationsEnabled);
		}
	}
	
	void OnViolenceButton (ref POINTER_INFO inf)
	{
		if (inf.evt == POINTER_INFO.INPUT_EVENT.TAP)
		{
			SettingsManager.Instance.ViolenceEnabled = !SettingsManager.Instance.ViolenceEnabled;
			SwitchButton(_violenceImage, SettingsManager.Instance.ViolenceEnabled);
		}
	}
	
	// Update is called once per frame
	void Update () 
	{

	}
}
