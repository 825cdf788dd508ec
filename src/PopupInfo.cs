using UnityEngine;

/// <summary>
/// Content of one popup: prefab and icons by index, texts, and up to three buttons plus cancel,
/// each as a label and the (script, method name) the button invokes.
/// </summary>
public class PopupInfo
{
	#region Fields
	public int PopupID;
	public int IconOneID;
	public int IconTwoID;
	public bool IsAnimated;
	public string Title;
	public string Message;

	public string ButtonOneLabel;
	public string ButtonOneMethodToInvoke;
	public MonoBehaviour ButtonOneScriptToInvoke;

	public string ButtonTwoLabel;
	public string ButtonTwoMethodToInvoke;
	public MonoBehaviour ButtonTwoScriptToInvoke;

	public string ButtonThreeLabel;
	public string ButtonThreeMethodToInvoke;
	public MonoBehaviour ButtonThreeScriptToInvoke;

	public string ButtonCancelMethodToInvoke;
	public MonoBehaviour ButtonCancelScriptToInvoke;
	#endregion

	#region Public Methods
	/// <summary>
	/// Clears everything and leaves a single ok button that closes the popup.
	/// </summary>
	public void SetDefault(string okLabel)
	{
		PopupID = 0;
		IconOneID = 0;
		IconTwoID = 0;
		IsAnimated = false;
		Title = null;
		Message = null;

		ButtonOneLabel = LocaleManager.GetString(okLabel);
		ButtonOneMethodToInvoke = "ClosePopup";
		ButtonOneScriptToInvoke = PopupManager.Instance;

		ButtonTwoLabel = null;
		ButtonTwoMethodToInvoke = null;
		ButtonTwoScriptToInvoke = null;
		ButtonThreeLabel = null;
		ButtonThreeMethodToInvoke = null;
		ButtonThreeScriptToInvoke = null;
		ButtonCancelMethodToInvoke = null;
		ButtonCancelScriptToInvoke = null;
	}

	/// <summary>
	/// Title and message may be text ids or ready text; an unknown id stays as given.
	/// </summary>
	public void SetTexts(string title, string message)
	{
		Title = LocaleManager.GetString(title);
		Message = LocaleManager.GetString(message);
	}
	#endregion
}
