/*
 * Builds popups from a PopupInfo holding type, texts, icon and up to two buttons, and passes them
 * to WindowManager, which instantiates the prefab for that type and stacks it. Button callbacks
 * are method names on a target MonoBehaviour, so the builders point close, confirm and cancel at
 * this manager's own methods by their string names. _currentPopup follows the top window and is
 * re-read from WindowManager.Window after each close. One instance is found lazily and survives
 * scene loads.
 */
using UnityEngine;
using System.Collections;

using System;

/// <summary>
/// Manager in charge of creating all popups
/// </summary>
[System.Serializable]
public class PopupManager : MonoBehaviour
{
	/// <summary>
	/// Each value is an index into _popupPrefabs through PopupID, so the inspector array must
	/// follow this order. NumberOfPopupTypes is the count, not a popup.
	/// </summary>
	public enum PopupType
	{
		Small = 0,
		Medium,
		Big,
		Loading,
		BigIcon,
		Info,
		Presitial,
		NumberOfPopupTypes,
	}

	public enum WindowIconType
	{
		None = 0,
		Alert,
		Info,
		SoftCurrency,
		HardCurrency,
		StatsReset,
		GameCenter,
	}

	[TextId]
	public string _ok;
	[TextId]
	public string _cancel;
	public Popups[] _popupPrefabs;
	public WindowIcons[] _icons;

	public WindowIcons[] Icons{ get { return _icons; }}

	[System.Serializable]
	public class WindowIcons
	{
		public string _name;
		public GameObject _windowIcon;
		public GameObject WindowIcon{ get { return _windowIcon; }}
	}

	[System.Serializable]
	public class Popups
	{
		public string _comment;
		public GameObject _popupWindow;
		public GameObject PopupWindow{ get { return _popupWindow; }}
	}

	static PopupManager _instance = null;

	/// <summary>
	/// FindObjectOfType is called again whenever the field is unset or the stored Unity object was
	/// destroyed. It returns null if no PopupManager exists.
	/// </summary>
	public static PopupManager Instance 
	{
		get
		{
			if(_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(PopupManager)) as PopupManager;
			}
			return _instance;
		}
	}


	public System.Action<PopupType> EventPopupClosed;
	public System.Action EventPopupConfirmed;
	public System.Action EventPopupNotConfirmed;

	/// <summary>
	/// May be null after a create was refused or queued; ClosePopup then adopts
	/// WindowManager.Window.
	/// </summary>
	GameObject _currentPopup;

	/// <summary>
	/// Clearing the static makes the next Instance call search again instead of returning a
	/// destroyed object.
	/// </summary>
	void OnDestroy()
	{
		_instance = null;
	}

	/// <summary>
	/// Puts every descendant on layer 10, depth first, but not gameObject itself.
	/// </summary>
	static void DoIterate(GameObject gameObject) {
		foreach (Transform transform in gameObject.transform) {
			transform.gameObject.layer = 10;
			DoIterate (transform.gameObject);
		}
	}

	public void BringToTop()
	{
	}

	/// <summary>
	/// Returns true after closing a Presitial popup directly or after scheduling button two's
	/// callback through Invoke. Returns false with no popup, no PopupControl, or no button-two
	/// method or target.
	/// </summary>
	public bool TryCloseCurrent()
	{
		if(_currentPopup == null)
		{
			return false;
		}

		PopupControl popupControl = _currentPopup.GetComponent<PopupControl>();
		if(popupControl != null && popupControl.PopupID == (int)PopupType.Presitial)
		{
			ClosePopup();
			return true;
		}

		if(popupControl != null && popupControl._buttonTwo.methodToInvoke != null && popupControl._buttonTwo.scriptWithMethodToInvoke != null)
		{
			popupControl._buttonTwo.scriptWithMethodToInvoke.Invoke(popupControl._buttonTwo.methodToInvoke, 0);

			return true;
		}
		return false;
	}
	
	void Awake()
	{
		if(_instance == null || !_instance)
		{
			_instance = FindObjectOfType(typeof(PopupManager)) as PopupManager;
		}
		DontDestroyOnLoad(gameObject);
	}

	public void ShowPopup(PopupInfo info)
	{
		// A null result means WindowManager refused a duplicate title or queued the popup.
		// _currentPopup is then null even if another popup is still showing.
		_currentPopup = WindowManager.Instance.CreatePopup(_popupPrefabs[info.PopupID].PopupWindow, info);
		if(_currentPopup == null)
			return;
		
		
	}
	
	/// <summary>
	/// This simple popup has ok button that closes it
	/// </summary>
	public void ShowSimplePopup(string title, string message, PopupType popupType)
	{
		// SetDefault runs first, so the type and texts set afterwards take precedence over
		// anything it writes.
		PopupInfo popInfo = new PopupInfo();
		popInfo.SetDefault(_ok);
		popInfo.PopupID = (int)popupType;
		popInfo.SetTexts(title, message);

		ShowPopup(popInfo);
	}

	/// <summary>
	/// Button one calls ClosePopup by name on this manager, so renaming that method breaks the
	/// button.
	/// </summary>
	public void ShowSimpleIconPopup(string title, string message, PopupType popupType, WindowIconType iconId)
	{
		PopupInfo popInfo = new PopupInfo();
		
		popInfo.PopupID = (int)popupType;
		popInfo.ButtonOneLabel = this._ok;
		popInfo.ButtonOneMethodToInvoke = "ClosePopup";
		popInfo.ButtonOneScriptToInvoke = this;
		popInfo.IconOneID = (int)iconId;
		popInfo.SetTexts(title, message);
		
		ShowPopup(popInfo);
	}

	/// <summary>
	/// This simple popup has confirm and not confirm buttons
	/// </summary>
	public void ShowConfirmationPopup(string title, string message, PopupType popupType, string buttonOneLabel, string buttonTwoLabel)
	{
		// Both buttons target private methods by name. Invoke finds them without public access,
		// but the names must stay exactly as written.
		PopupInfo popInfo = new PopupInfo();
		popInfo.SetDefault(_ok);
		popInfo.PopupID = (int)popupType;
		popInfo.ButtonOneLabel = buttonOneLabel;
		popInfo.ButtonOneMethodToInvoke = "PopupConfirmed";
		popInfo.ButtonOneScriptToInvoke = this;
		popInfo.ButtonTwoLabel = buttonTwoLabel;
		popInfo.ButtonTwoMethodToInvoke = "PopupNotConfirmed";
		popInfo.ButtonTwoScriptToInvoke = this;

		popInfo.SetTexts(title, message);

		ShowPopup(popInfo);
	}

	/// <summary>
	/// Popup confirmation callback.
	/// </summary>
	void PopupConfirmed()
	{
		// Closing before raising the event matters. A handler that opens a new popup updates
		// _currentPopup, and a later close would shut that new popup instead.
		ClosePopup();
		if(EventPopupConfirmed != null)
		{
			EventPopupConfirmed();
		}
	}

	/// <summary>
	/// Popup not confirmation callback.
	/// </summary>
	void PopupNotConfirmed()
	{
		ClosePopup();
		if(EventPopupNotConfirmed != null)
		{
			EventPopupNotConfirmed();
		}
	}

	public void ShowSingleButtonPopup(string title, string message, PopupType popupType, string buttonOneLabel, string buttonOneMethodToInvoke, MonoBehaviour buttonOneScriptToInvoke)
	{
		PopupInfo popInfo = new PopupInfo();
		
		popInfo.PopupID = (int)popupType;
		// This is the only builder here that sets IsAnimated itself, which makes WindowManager
		// play the PopupControl bring-in transition.
		popInfo.IsAnimated = true;
		popInfo.ButtonOneLabel = buttonOneLabel;
		popInfo.ButtonOneMethodToInvoke = buttonOneMethodToInvoke;
		popInfo.ButtonOneScriptToInvoke = buttonOneScriptToInvoke;
		popInfo.SetTexts(title, message);
		
		ShowPopup(popInfo);
	}

	public void ShowSingleButtonIconPopup(string title, string message, PopupType popupType, string buttonOneLabel, string buttonOneMethodToInvoke, MonoBehaviour buttonOneScriptToInvoke, WindowIconType iconId)
	{
		PopupInfo popInfo = new PopupInfo();
		
		popInfo.PopupID = (int)popupType;
		popInfo.ButtonOneLabel = buttonOneLabel;
		popInfo.ButtonOneMethodToInvoke = buttonOneMethodToInvoke;
		popInfo.ButtonOneScriptToInvoke = buttonOneScriptToInvoke;
		popInfo.IconOneID = (int)iconId;
		popInfo.SetTexts(title, message);
		
		ShowPopup(popInfo);
	}

	public void ShowTwoButtonPopup(string title, string message, PopupType popupType, string buttonOneLabel, string buttonOneMethodToInvoke, MonoBehaviour buttonOneScriptToInvoke, string buttonTwoLabel)
	{
		PopupInfo popInfo = new PopupInfo();
		
		popInfo.PopupID = (int)popupType;
		popInfo.ButtonOneLabel = buttonOneLabel;
		popInfo.ButtonOneMethodToInvoke = buttonOneMethodToInvoke;
		popInfo.ButtonOneScriptToInvoke = buttonOneScriptToInvoke;
		popInfo.ButtonTwoLabel = buttonTwoLabel;
		// Button two is fixed to ClosePopup, so it only closes and raises no confirm event.
		popInfo.ButtonTwoMethodToInvoke = "ClosePopup";
		popInfo.ButtonTwoScriptToInvoke = this;
		popInfo.SetTexts(title, message);
		
		ShowPopup(popInfo);
	}

	public void ShowTwoButtonIconPopup(string title, string message, PopupType popupType, string buttonOneLabel, string buttonOneMethodToInvoke, MonoBehaviour buttonOneScriptToInvoke, string buttonTwoLabel, WindowIconType iconId)
	{
		PopupInfo popInfo = new PopupInfo();
		
		popInfo.PopupID = (int)popupType;
		popInfo.ButtonOneLabel = buttonOneLabel;
		popInfo.ButtonOneMethodToInvoke = buttonOneMethodToInvoke;
		popInfo.ButtonOneScriptToInvoke = buttonOneScriptToInvoke;
		popInfo.ButtonTwoLabel = buttonTwoLabel;
		popInfo.ButtonTwoMethodToInvoke = "ClosePopup";
		popInfo.ButtonTwoScriptToInvoke = this;
		popInfo.IconOneID = (int)iconId;
		popInfo.SetTexts(title, message);
		
		ShowPopup(popInfo);
	}

	public void ShowTwoButtonIconPopup(string title, string message, PopupType popupType, string buttonOneLabel, string buttonOneMethodToInvoke, MonoBehaviour buttonOneScriptToInvoke, string buttonTwoLabel, string buttonTwoMethodToInvoke, MonoBehaviour buttonTwoScriptToInvoke, WindowIconType iconId)
	{
		PopupInfo popInfo = new PopupInfo();
		
		popInfo.PopupID = (int)popupType;
		popInfo.ButtonOneLabel = buttonOneLabel;
		popInfo.ButtonOneMethodToInvoke = buttonOneMethodToInvoke;
		popInfo.ButtonOneScriptToInvoke = buttonOneScriptToInvoke;
		popInfo.ButtonTwoLabel = buttonTwoLabel;
		popInfo.ButtonTwoMethodToInvoke = buttonTwoMethodToInvoke;
		popInfo.ButtonTwoScriptToInvoke = buttonTwoScriptToInvoke;
		popInfo.IconOneID = (int)iconId;
		popInfo.SetTexts(title, message);
		
		ShowPopup(popInfo);
	}

	public void ShowLoadingPopup()
	{
		// Uses the info-less CreatePopup, which refuses rather than queues when the stack is full.
		// The timeout starts even if no popup appeared.
		_currentPopup = WindowManager.Instance.CreatePopup(_popupPrefabs[(int)PopupType.Loading].PopupWindow);
		StartCoroutine(loadingTimeout());
	}

	/// <summary>
	/// StopCoroutine with a string only stops coroutines started by that string, which is why the
	/// inner one is started by name. A call at 0 s starts a wait at 0.5 s that ends at 60.5 s.
	/// </summary>
	private IEnumerator loadingTimeout(){
		StopCoroutine("loadingTimeoutInternal");
	
		yield return new WaitForSeconds(0.5f);
		StartCoroutine("loadingTimeoutInternal");
	}
	private IEnumerator loadingTimeoutInternal(){
		yield return new WaitForSeconds(60);

		// Only a pending purchase is timed out; the loading popup is not closed here.
		if(RemotePurchase.Instance.purchasingProduct != null){
			RemotePurchase.Instance.Timeout();
		}
	}

	/// <summary>
	/// A top popup whose PopupControl has no button one counts as the loading popup.
	/// </summary>
	public bool Loading{
		get{
			if(_currentPopup == null)
				return false;
			PopupControl popupControl = _currentPopup.GetComponent<PopupControl>();
			return popupControl != null && popupControl._buttonOne == null;
		}
	}

	/// <summary>
	/// Will display the message box and then close after 'param (time)' ammount of seconds
	/// </summary>
	public void ShowInfoPopup(string infoText, float time)
	{
		PopupInfo popInfo = new PopupInfo();
		popInfo.PopupID = (int)PopupType.Info;
		popInfo.SetTexts(string.Empty, infoText);
		ShowPopup(popInfo);
		
		// If the create was refused or queued, the captured popup is null and the coroutine closes
		// nothing.
		StartCoroutine(CloseInSec(time, _currentPopup));
	}
	
	/// <summary>
	/// Closes the given popup once its time is up and no newer popup sits over it.
	/// </summary>
	private IEnumerator CloseInSec(float time, GameObject popup)
	{
		yield return new WaitForSeconds(time);
		
		// A destroyed popup compares equal to null and ends the loop. Otherwise the loop waits
		// each frame until the popup is top again, for example after a newer popup above it
		// closes.
		while(popup != null && popup != WindowManager.Instance.Window)
			yield return null;
		// ClosePopup acts on _currentPopup, not on popup, and relies on both being the top window
		// here.
		if(popup != null)
			ClosePopup();
	}
	
	public void ClosePopup()
	{
		// With no popup tracked, the top window is adopted; with no window at all, nothing
		// happens.
		if(_currentPopup == null)
		{
			if(WindowManager.Instance.Window != null)
			{
				_currentPopup = WindowManager.Instance.Window;
			} else {
				return;
			}
		}

		PopupControl popupControl = _currentPopup.GetComponent<PopupControl>();

		// On this path the popup stays on the stack and EventPopupClosed is not raised;
		// CloseByWindowManager does both.
		if(popupControl.HasTransitionAnimation && popupControl._animatedPanels.GetLength(0) > 0)
		{
			popupControl.PlayTransition(UIPanelManager.SHOW_MODE.DismissForward);
		} else {
			WindowManager.Instance.CloseWindow();

			if(EventPopupClosed != null)
			{
				EventPopupClosed((PopupType)popupControl.PopupID);
			}
		}

		// Resyncs with the stack. On the transition path the popup is still top, so it stays
		// tracked.
		_currentPopup = WindowManager.Instance.Window;
	}

	public void CloseByWindowManager(UIPanelBase panel, EZTransition transition)
	{
		

		WindowManager.Instance.CloseWindow();
		
		if(EventPopupClosed != null)
		{
			// _currentPopup still refers to the closing popup because CloseWindow does not change
			// it. The next line resets it.
			PopupControl popupControl = _currentPopup.GetComponent<PopupControl>();
			EventPopupClosed((PopupType)popupControl.PopupID);
		}

		_currentPopup = WindowManager.Instance.Window;
	}
}
