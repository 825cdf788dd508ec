/*
 * Keeps one scene component that calls CPushNotification.Init in Start and turns notifications on
 * there when the settings allow them. It offers calls to enable and disable them, and calls
 * Destory when the application quits.
 */
using UnityEngine;

//---------------------
public class PushNotificationManager : MonoBehaviour {
	
	//---------------------
	private static PushNotificationManager _instance = null;
	public static PushNotificationManager Instance{
		get{
			// !_instance also catches a destroyed Unity object, which triggers a fresh search of
			// the scene.
			if( _instance == null || !_instance ){
	    		_instance = FindObjectOfType(typeof(PushNotificationManager))as PushNotificationManager;
			}
    		return _instance;		
		}
	}
	//---------------------
	void Awake()
	{
		_instance = Instance;
	}
	
	void OnApplicationQuit()
	{
		CPushNotification.Destory();		
	}
	//---------------------
	// Use this for initialization
	void Start () {
		CPushNotification.Init();		
		if (SettingsManager.Instance.PushNotificationsEnabled)
        {
          RegisterForPushNotification();
        }
	}
    
    public void RegisterForPushNotification()
    {
      CPushNotification.ToggleEnable(true);    
    }
    
    public void UnRegisterForPushNotification()
    {
      CPushNotification.ToggleEnable(false);    
    }
}
//---------------------
