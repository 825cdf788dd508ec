/*
 * Shows a rate-the-game prompt and handles what follows. ShowReviewRequest opens a two-button
 * popup whose Rate button runs AwardGameCurrency. That method records the choice in PlayerPrefs,
 * closes the popup, opens the store page for the current language, and starts a coroutine. Two
 * seconds later the coroutine shows a confirmation popup, adds 5 hard currency to the player
 * profile and saves. Alerts are passed on to AJavaTools.ShowAlert.
 */
using UnityEngine;
using System.Collections;

public class EtceteraManagerWrapper : MonoBehaviour {

	private static EtceteraManagerWrapper   _instance;
    private string                          _MarketURL = "market://details?id=com.zenmetor.gladiator_nr";
	[TextId]
	public string		_reviewPopUpTitle;
	[TextId]
	public string		_reviewPopUpDescription;
	
    public static EtceteraManagerWrapper Instance
    {
        get
        {
            if (_instance == null || !_instance)
            {
                _instance = FindObjectOfType(typeof(EtceteraManagerWrapper)) as EtceteraManagerWrapper;
            }

            return _instance;
        }
    }
	
	private void AwardGameCurrency()
	{
		PlayerPrefs.SetInt("RateGame", 2);
		// Saved immediately, not left for a later save, so the value is written before the store
		// URL takes the user out of the app.
		PlayerPrefs.Save();
		
		PopupManager.Instance.ClosePopup();
		StartCoroutine(CloseRateGameWnd());
		
		// Chinese, Japanese and Korean each open their own store listing; every other language
		// uses _MarketURL.
		if( GameVersion.curLanguage == GameVersion.Language.ZH) {
			Application.OpenURL ("market://details?id=com.zenmetor.gladiator_cn");
		}
		else if( GameVersion.curLanguage == GameVersion.Language.JA ) {
			Application.OpenURL ("market://details?id=com.zenmetor.gladiator_ja");
		}
		else if( GameVersion.curLanguage == GameVersion.Language.KO ) {
			Application.OpenURL ("market://details?id=com.zenmetor.gladiator_ko");
		}
		else {
        	Application.OpenURL(_MarketURL);
		}
	}
	
	private IEnumerator CloseRateGameWnd()
	{
		// WaitForSeconds counts scaled time. Unity stops the coroutine if this object is disabled
		// or destroyed first, in which case no popup appears and no currency is granted.
		yield return new WaitForSeconds(2);
		
        PopupManager.Instance.ShowSingleButtonPopup("ZenmetorCreditsAwarded", "Congratulations", PopupManager.PopupType.Small, "Ok", "ClosePopUp", this);
		
        GameManager.Instance.PlayerProfile.AddHardCurrency(5, "Incentivized Rate Me");
        GameManager.Instance.Save();
	}
	
	private void ClosePopUp()
	{
		PopupManager.Instance.ClosePopup();
	}
	
	void Awake () {
		if (_instance == null || !_instance)
        {
            _instance = FindObjectOfType(typeof(EtceteraManagerWrapper)) as EtceteraManagerWrapper;
        }
	}
	
	// Use this for initialization
	void Start () {

	}

	public void ShowReviewRequest()
	{
		string tempTitle = LocaleManager.GetString(_reviewPopUpTitle);
		string tempDescription = LocaleManager.GetString(_reviewPopUpDescription);
		tempTitle = tempTitle.Replace("|", "\n");
		tempDescription = tempDescription.Replace("|", "\n");
		tempTitle = "HavingFun";
		tempDescription = "EternalGlory";
		
        // Button actions are given as the names of this component's private methods, with this
        // component as target, so keep these strings in step with the method names.
        PopupManager.Instance.ShowTwoButtonPopup(tempTitle, tempDescription, PopupManager.PopupType.Small,
		                                         "Rate", "AwardGameCurrency", this,
		                                         "Cancel");
	}
	
	public static void OnAlertCommand( string command )
	{
		if( command == "button1")
		{

		}
		else if( command == "button2")
		{

		}
	}
	
	public void ShowAlertWithTitleMessageAndButton(string title, string message, string buttonTitle)
	{
		AJavaTools.ShowAlert("EtceteraManagerWrapper", title, message, buttonTitle);
	}
}
