/*
 * Keeps UI windows in _listWindows with the last entry on top. Index 0 gets z 4.0 and each later
 * entry sits 0.5 lower. A box collider sits 0.005 above the top window's z, and _window and
 * _windowPanel mirror the top entry. Popups that would drop below z 0.1 are queued and created one
 * at a time as dismissed panels are destroyed. Start must run before any create or close because
 * it builds the lists.
 */
using UnityEngine;
using System.Collections.Generic;
/// <summary>
/// Window manager class that handles all the windows
/// </summary>
public class WindowManager : UIPanelManager 
{
	private BoxCollider _collider;
	private List<WindowData> _listWindows = null;
	private List<GameObject> _queueWindows = null;
	private List<PopupInfo> _listPopupInfo = null;

	/// <summary>
	/// Despite its name, this is the lowest z a new popup may take.
	/// </summary>
	private float _maxRange = 0.1f;
	private float _minRange = 4.0f;
	private static GameObject _window;
	public GameObject Window { get{return _window;}}
	private static UIPanel _windowPanel;
	public static UIPanel WindowPanel { get{return _windowPanel;}}
	
	private float _offsetZ = 0.5f;
	private float _currentZ = 4.0f;

	private static WindowManager _instance;
	
	public static WindowManager Instance 
	{
		get
		{
			if(_instance == null || !_instance)
			{
				_instance = FindObjectOfType(typeof(WindowManager)) as WindowManager;
			}
			return _instance;
		}
	}
	
	/// <summary>
	/// Internal struct that represent a window information
	/// </summary>
	[System.Serializable]
	public struct WindowData
	{
		public GameObject WindowObject;
		public string Name;
		public UIPanel Panel;
		public float Z;
	}

	void Awake()
	{
		if(_instance == null || !_instance)
		{
			_instance = FindObjectOfType(typeof(WindowManager)) as WindowManager;
		}
		DontDestroyOnLoad(gameObject);
	}
	
	void Start()
	{
		_currentZ = _minRange;
		_listWindows = new List<WindowData>();
		_queueWindows = new List<GameObject>();
		_listPopupInfo = new List<PopupInfo>();
	}
	
	void Update()
	{
		
	}

	/// <summary>
	/// For Translate and TranslateScreen steps, non-FromTo modes get both vectors' z set to posZ,
	/// while FromTo modes only get vec.z set to 0.
	/// </summary>
	void SetTransitionZOrder(UIPanel panel, float posZ)
	{
		EZTransitionList list = panel.Transitions;

		foreach(EZTransition trans in list.list)
		{
			for(int i=0;i<trans.animParams.GetLength(0);i++)
			{
				if(trans.animationTypes[i] == EZAnimation.ANIM_TYPE.Translate || trans.animationTypes[i] == EZAnimation.ANIM_TYPE.TranslateScreen)
				{
					if(trans.animParams[i].mode != EZAnimation.ANIM_MODE.FromTo)
					{
						trans.animParams[i].vec = new Vector3(trans.animParams[i].vec.x, trans.animParams[i].vec.y, posZ);
						trans.animParams[i].vec2 = new Vector3(trans.animParams[i].vec2.x, trans.animParams[i].vec2.y, posZ);
					} else {
						trans.animParams[i].vec = new Vector3(trans.animParams[i].vec.x, trans.animParams[i].vec.y, 0.0f);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// WindowData is a struct, so each entry is copied, changed and written back, because assigning
	/// through the list indexer would not compile. _currentZ ends as the top window's z.
	/// </summary>
	protected void ReorderWindows()
	{
		float currentBackZ = _minRange;

		for(int i=0;i<_listWindows.Count;i++)
		{
			Vector3 pos = _listWindows[i].WindowObject.transform.position;
			pos.z = currentBackZ;
			_listWindows[i].WindowObject.transform.position = pos;

			WindowData wData = _listWindows[i];
			wData.Z = currentBackZ;
			_listWindows[i] = wData;
			
			if(_listWindows[i].Panel != null)
				SetTransitionZOrder(_listWindows[i].Panel, _listWindows[i].Z);
			
			_currentZ = currentBackZ;
			
			currentBackZ -= (_offsetZ);
		}

		UpdateColliderPosition();
	}

	/// <summary>
	/// The collider is added once with size 2 x 2 x 0.01. For example, a top z of 3.5 puts its
	/// center at 3.505.
	/// </summary>
	protected void UpdateColliderPosition()
	{
		if(_collider == null)
		{
			gameObject.AddComponent<BoxCollider>();
			_collider = gameObject.GetComponent<BoxCollider>();
			_collider.size = new Vector3(2.0f, 2.0f, 0.01f);
			_collider.enabled = true;
		}
		_collider.enabled = true;
		_collider.center = new Vector3(0.0f, 0.0f, _currentZ + 0.005f);
	}

	public void DisableCollider()
	{
		if(_collider == null)
		{
			_collider = gameObject.GetComponent<BoxCollider>();
		}
		if(_collider != null)
		{
			_collider.enabled = false;
		}
	}

	/// <summary>
	/// Closes the top window
	/// </summary>
	public void CloseWindow()
	{
		if(_window == null)
			return;

		if(_windowPanel)
		{
			// A close during the top panel's transition is ignored, and the entry stays on the
			// stack.
			if ( _windowPanel.IsTransitioning ) 
				return ; // Transition already in progress
			
			// When the dismiss ends, the delegate destroys the object and creates the next queued
			// popup.
			_windowPanel.AddTempTransitionDelegate(DestroyWindowOnDismissDelegate);

			_windowPanel.StartTransition( SHOW_MODE.DismissForward ) ; // Outgoing transition
		} else {
			DestroyObject(_window);
		}
		
		// The entry is removed at once while the panel object survives until its dismiss
		// transition ends and the delegate destroys it; a window without a panel is destroyed at once.
		_listWindows.RemoveAt(_listWindows.Count-1);
		
		// The new top restores its stored z for the collider.
		if(_listWindows.Count > 0)
		{
			_window = _listWindows[_listWindows.Count-1].WindowObject;
			_windowPanel = _listWindows[_listWindows.Count-1].Panel;
			_currentZ = _listWindows[_listWindows.Count-1].Z;
			UpdateColliderPosition();
		} else {
			_window = null;
			_windowPanel = null;
			DisableCollider();
		}
	}

	/// <summary>
	/// The queue is first in, first out. If the head's title is already open, CreatePopup refuses
	/// it and it is dropped. If the stack is still full, it is appended again, and RemoveAt(0) then
	/// drops the old head.
	/// </summary>
	public void DestroyWindowOnDismissDelegate(UIPanelBase panel)
	{
		panel.RemoveDismissDelegate(DestroyWindowOnDismissDelegate);
		DestroyObject(panel.gameObject);
		
		if(_queueWindows.Count > 0)
		{
			CreatePopup(_queueWindows[0], _listPopupInfo[0]);
			_queueWindows.RemoveAt(0);
			_listPopupInfo.RemoveAt(0);
		}
	}

	/// <summary>
	/// Does the same work without unregistering itself.
	/// </summary>
	public void DestroyWindowOnDismissDelegate(UIPanelBase panel, EZTransition transition)
	{
		DestroyObject(panel.gameObject);
		
		if(_queueWindows.Count > 0)
		{
			CreatePopup(_queueWindows[0], _listPopupInfo[0]);
			_queueWindows.RemoveAt(0);
			_listPopupInfo.RemoveAt(0);
		}
	}

	/// <summary>
	/// Closes all windows
	/// </summary>
	public void CloseAllWindows()
	{
		// The queue is emptied first so the dismiss delegates started below cannot open queued
		// popups.
		_queueWindows.Clear ();
		_listPopupInfo.Clear();
		// Goes from the top down. Panels are destroyed only when their transitions end, after the
		// list has already been cleared.
		for(int i=_listWindows.Count-1;i>=0;i--)
		{
			if(_listWindows[i].Panel != null )
			{
				_listWindows[i].Panel.AddTempTransitionDelegate(DestroyWindowOnDismissDelegate);
				_listWindows[i].Panel.StartTransition( SHOW_MODE.DismissForward ) ; 
			} else {
				DestroyObject(_listWindows[i].WindowObject);
			}
		}
		
		DisableCollider();

		_listWindows.Clear();
		_currentZ = _minRange;
		_window = null;
		_windowPanel = null;
	}

	/// <summary>
	/// Creates a new window.
	/// </summary>
	public GameObject CreateWindow(GameObject windowPrefab)
	{
		WindowData winData = new WindowData();
		winData.WindowObject = Instantiate(windowPrefab) as GameObject;
		winData.Name = winData.WindowObject.name;
		winData.Panel = winData.WindowObject.GetComponent<UIPanel>();

		// The new instance is not yet in the list, so it survives this call and becomes the only
		// entry.
		CloseAllWindows();
	
		_listWindows.Add(winData);

		ReorderWindows();

		if ( winData.Panel != null ) 
			winData.Panel.StartTransition( SHOW_MODE.BringInForward ) ; // Incoming transition
		

		_window = winData.WindowObject;
		_windowPanel = winData.Panel;
		
		PopupControl popupControl = _window.GetComponent<PopupControl>();
		if(popupControl != null && popupControl.HasTransitionAnimation)
		{
			popupControl.PlayTransition(UIPanelManager.SHOW_MODE.BringInForward);
		}
		
		return winData.WindowObject;
	}

	/// <summary>
	/// Creates a new popup.
	/// </summary>
	public GameObject CreatePopup(GameObject windowPrefab, PopupInfo info)
	{
		// A second popup with the same title as an open one is refused with null.
		if(!IsNotShowing(info.Title))
		{
			return null;
		}
		// With seven windows the top is at 1.0, and 1.0 - 0.5 = 0.5 passes. With eight, 0.5 - 0.5
		// = 0 fails and the popup is queued.
		if(_currentZ - _offsetZ < _maxRange)
		{
			QueuePopup(windowPrefab, info);
			return null;
		}
		WindowData winData = new WindowData();
		winData.WindowObject = Instantiate(windowPrefab) as GameObject;
		// The title, not the prefab name, is the key that IsNotShowing checks.
		winData.Name = info.Title;
		winData.Panel = winData.WindowObject.GetComponent<UIPanel>();
		
		_listWindows.Add(winData);
		
		ReorderWindows();
		
		if ( winData.Panel != null ) 
			winData.Panel.BringIn() ; // Incoming transition
		
		
		_window = winData.WindowObject;
		_windowPanel = winData.Panel;
		
		PopupControl popupControl = _window.GetComponent<PopupControl>();
		popupControl.SetInfo(info);
		
		if(info.IsAnimated)
		{
			popupControl.PlayTransition(UIPanelManager.SHOW_MODE.BringInForward);
		}
		
		return winData.WindowObject;
	}

	public GameObject CreatePopup(GameObject windowPrefab)
	{
		// The check is keyed on the prefab name. When the stack is full this popup is refused, not
		// queued.
		if(!IsNotShowing(windowPrefab.name))
		{
			return null;
		}
		if(_currentZ - _offsetZ < _maxRange)
		{
			return null;
		}
		WindowData winData = new WindowData();
		winData.WindowObject = Instantiate(windowPrefab) as GameObject;
		winData.Name = windowPrefab.name;
		winData.Panel = winData.WindowObject.GetComponent<UIPanel>();
		
		_listWindows.Add(winData);
		
		ReorderWindows();
		
		if ( winData.Panel != null ) 
			winData.Panel.BringIn() ; // Incoming transition
		
		_window = winData.WindowObject;
		_windowPanel = winData.Panel;
		
		return winData.WindowObject;
	}

	/// <summary>
	/// Entry i of each list belongs to the same popup, so the two lists must stay aligned.
	/// </summary>
	public void QueuePopup(GameObject popup, PopupInfo info)
	{
		_queueWindows.Add(popup);
		_listPopupInfo.Add(info);
	}

	/// <summary>
	/// Does an exact, case-sensitive scan of the stored names and returns true when none matches.
	/// </summary>
	private bool IsNotShowing(string popupName)
	{
		foreach(WindowData item in _listWindows)
		{
			if(item.Name.Equals(popupName))
			{
				return false;
			}
		}

		return true;
	}
}
