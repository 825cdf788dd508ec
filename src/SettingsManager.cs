/*
 * Each property reads or writes one PlayerPrefs integer through Get and Set, with the key equal to
 * the property name. The lazily built instance holds no state of its own, so values survive
 * restarts and any two instances agree.
 */
using UnityEngine;

/// <summary>
/// Player options kept in PlayerPrefs under their own names: 2 = on, 1 = off, unset = on
/// (the encoding ViolenceControlEnabler reads from "ViolenceEnabled").
/// </summary>
public class SettingsManager
{
	private const int _off = 1;
	private const int _on = 2;

	private static SettingsManager _instance;

	public static SettingsManager Instance
	{
		get
		{
			if (_instance == null)
			{
				_instance = new SettingsManager();
			}
			return _instance;
		}
	}

	#region Options
	public bool BGMEnabled
	{
		get { return Get("BGMEnabled"); }
		set { Set("BGMEnabled", value); }
	}

	public bool SFXEnabled
	{
		get { return Get("SFXEnabled"); }
		set { Set("SFXEnabled", value); }
	}

	public bool CrowdFeedback
	{
		get { return Get("CrowdFeedback"); }
		set { Set("CrowdFeedback", value); }
	}

	public bool BuyingConfirmation
	{
		get { return Get("BuyingConfirmation"); }
		set { Set("BuyingConfirmation", value); }
	}

	public bool PushNotificationsEnabled
	{
		get { return Get("PushNotificationsEnabled"); }
		set { Set("PushNotificationsEnabled", value); }
	}

	public bool ViolenceEnabled
	{
		get { return Get("ViolenceEnabled"); }
		set { Set("ViolenceEnabled", value); }
	}
	#endregion

	#region Private Methods
	private bool Get(string key)
	{
		// GetInt gives 0 for a missing key, and 0 is not _off, so a fresh install reads every
		// option as on; any stored value other than 1 also reads as on.
		return PlayerPrefs.GetInt(key) != _off;
	}

	private void Set(string key, bool value)
	{
		PlayerPrefs.SetInt(key, value ? _on : _off);
		// Writes PlayerPrefs out on every change, so a changed option is not lost if the game ends
		// before the next automatic save, at the cost of one disk write per change.
		PlayerPrefs.Save();
	}
	#endregion
}
