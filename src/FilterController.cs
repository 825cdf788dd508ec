/*
 * Builds a vertical drop-down of store category filters and animates it one panel at a time.
 * CreateFilters makes one StoreFilterHandle per category and writes each panel's bring-in and
 * dismiss animation values. ShowFilter toggles between opening (panels come in top to bottom, then
 * the tags) and closing (tags go out, then panels leave bottom to top). Each step starts the next
 * one through temporary transition delegates that share _indexTransition, and _transitionFinished
 * blocks new toggles until a chain ends. Tapping a filter or the background closes the menu;
 * tapping a filter also raises EventFilterSelected with the category id.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FilterController : MonoBehaviour {

	public GameObject _filterAnchor;	
	public GameObject _filterPrefab;
	public PackedSprite _featureIcon;
	public GameObject _filterBg;
	public SpriteText _currentFilterName;
	public UIButton _filterBgButton;
	public List<StoreFilterHandle> _filters = new List<StoreFilterHandle>();
	
	private bool _isShowingFilter = false;
	private int _indexTransition = 0;
	private bool _transitionFinished = false;
	/// <summary>
	/// True while the menu counts as open or while a panel chain is still running.
	/// </summary>
	public bool FilterActive{
		get 
		{
			return _isShowingFilter || _transitionFinished==false;
		}
	}
	/// <summary>
	/// OnFilterInput invokes this without a null check, so it must be assigned before any filter
	/// can be tapped.
	/// </summary>
	public Action<string> EventFilterSelected;
	
	/// <summary>
	/// The background button starts with no collider, so it catches no taps until
	/// StartShowTransition enables it. _transitionFinished starts true so that the first ShowFilter
	/// call is accepted.
	/// </summary>
	void Awake()
	{
		_filterBgButton.transform.collider.enabled = false;
		_transitionFinished = true;
	}
	
	/// <summary>
	/// Appends to _filters without clearing it, so a second call adds a second set of rows.
	/// </summary>
	public void CreateFilters(StoreCategoryData[] categoryDatas)
	{
		float timeDelayOffset = 0;
		float timeDuration = 0.01f;
		float posY = 0;
		float posZOffset = 0.1f;
		
		// Dismiss delays run in reverse order. With 4 categories and a duration of 0.01, the first
		// row gets 0.03 and the last row gets 0, because each pass subtracts one duration.
		float dismissDelay = timeDuration*(categoryDatas.GetLength(0)-1);
		
		for(int i=0; i<categoryDatas.GetLength(0); i++)
		{
			GameObject filterObject = Instantiate(_filterPrefab) as GameObject;
			StoreFilterHandle handler = filterObject.GetComponent<StoreFilterHandle>();
			
			filterObject.name = categoryDatas[i].CategoryId;
			
			handler.SetInfo(categoryDatas[i]);
			
			Utils.SetParent(filterObject.transform, _filterAnchor.transform);
			
			_filters.Add(handler);
			
			// The first row's prefab local position sets the starting Y and the base Z. Each later
			// row starts one button height lower.
			if (i==0)
			{
				posY = filterObject.transform.localPosition.y;
				posZOffset += filterObject.transform.localPosition.z;
			}
						
			// Z grows by 0.05 per row on top of the prefab z plus 0.1, so each later row sits at a
			// larger local Z.
			filterObject.transform.localPosition = new Vector3(0, 0, posZOffset);
			
			// Bring-in slides the panel from posY down to one button height below it. Dismiss
			// moves it from that lower Y back to Y 0, not back to posY.
			SetBringInTransition(handler.Panel, timeDelayOffset, timeDuration, posZOffset, posY, posY - handler.FilterButton.height);
			
			SetDismissTransition(handler.Panel, dismissDelay, timeDuration, posZOffset, posY, posY - handler.FilterButton.height);
			
			// The category id is kept on the button so that OnFilterInput can read it back from
			// ptr.targetObj.Data.
			handler.FilterButton.Data = categoryDatas[i].CategoryId;
			handler.FilterButton.AddInputDelegate(OnFilterInput);
			
			posY -= handler.FilterButton.height;
			timeDelayOffset+=timeDuration;
			dismissDelay-=timeDuration;
			posZOffset+=0.05f;
			
			// Runs once, on the last row; with an empty array it never runs.
			if (i == (categoryDatas.GetLength(0)-1))
			{
				Utils.ResetXform(_filterBgButton.transform);
			}
		}		
		
		// Sets the background button's Z to 0.05 less than the background's Z, keeping its X and
		// Y.
		_filterBgButton.transform.position = new Vector3(_filterBgButton.transform.position.x, _filterBgButton.transform.position.y, _filterBg.transform.position.z-0.05f);
		_filterBgButton.AddInputDelegate(OnBgInput);
	}
	
	/// <summary>
	/// Overwrites only the first animation of transition list entry 0, which this class uses for
	/// bring-in, as a To move at a fixed Z.
	/// </summary>
	private void SetBringInTransition(UIPanel panel, float delay, float duration, float posZ, float startPosY, float endPosY)
	{
		EZTransitionList transitions = panel.Transitions;
		
		//bring in
		transitions.list[0].animParams[0].mode = EZAnimation.ANIM_MODE.To;
		transitions.list[0].animParams[0].delay = delay;
		transitions.list[0].animParams[0].duration = duration;
		transitions.list[0].animParams[0].vec = new Vector3(0, startPosY, posZ);
		transitions.list[0].animParams[0].vec2 = new Vector3(0, endPosY, posZ);	
	}
	
	/// <summary>
	/// Uses transition list entry 2 for dismissing. It moves the panel from endPosY back to Y 0.
	/// </summary>
	private void SetDismissTransition(UIPanel panel, float delay, float duration, float posZ, float startPosY, float endPosY)
	{
		EZTransitionList transitions = panel.Transitions;
		
		//dismiss
		transitions.list[2].animParams[0].mode = EZAnimation.ANIM_MODE.To;
		transitions.list[2].animParams[0].delay = delay;
		transitions.list[2].animParams[0].duration = duration;
		transitions.list[2].animParams[0].vec = new Vector3(0, endPosY, posZ);
		transitions.list[2].animParams[0].vec2 = new Vector3(0, 0 ,posZ);	
	}
	
	/// <summary>
	/// Ignored while a chain is running. The flag flips at once, before any animation ends, and the
	/// new state is returned (true means opening). Closing always goes through HideTags first.
	/// </summary>
	public bool ShowFilter() {
		if(_transitionFinished == true)
		{
			if (_isShowingFilter) {
				HideTags();
			} else {
				// Feature filter active
				if (_featureIcon) {
					// Frame 1 marks the feature filter as active; OnFilterDismissDelegate sets it
					// back to frame 0.
					_featureIcon.SetCurFrame(1);
				}
				if (_filterBg) {
					_filterBg.SetActiveRecursively(true);
				}
				
				//show the filter one by one by transition
				StartShowTransition();
			}
			_isShowingFilter = !_isShowingFilter;
		}
		return _isShowingFilter;
	}
	
	/// <summary>
	/// Starts panel 0, and each finished panel starts the next one. The last panel also gets
	/// OnFilterBringInDelegate, so the tags appear once all rows are in. With a single filter,
	/// panel 0 holds both delegates.
	/// </summary>
	public void StartShowTransition()
	{
		_transitionFinished = false;
	
		_filterBgButton.transform.collider.enabled = true;
		
		_indexTransition = 0;
		
		_filters[_indexTransition].Panel.AddTempTransitionDelegate(this.StartNextFilterTransition);
				
		//start the first button transition
		_filters[_indexTransition].Panel.StartTransition(UIPanelManager.SHOW_MODE.BRINGIN);
		
		//when the last button panel is in, bring in the tags
		_filters[_filters.Count-1].Panel.AddTempTransitionDelegate(OnFilterBringInDelegate);
	}
		
	/// <summary>
	/// Mirrors StartShowTransition from the last index down, and panel 0 gets
	/// OnFilterDismissDelegate. This method does not clear _transitionFinished itself; HideTags
	/// does that before calling it.
	/// </summary>
	public void StartHideTransition()
	{
		_indexTransition = _filters.Count-1;
		
		//dismiss the last button first
		_filters[_indexTransition].Panel.AddTempTransitionDelegate(this.StartNextFilterTransitionDismiss);
		
		_filters[_indexTransition].Panel.StartTransition(UIPanelManager.SHOW_MODE.DISMISS);
		
		//when the first button panel is out, reset the feature icon
		_filters[0].Panel.AddTempTransitionDelegate(OnFilterDismissDelegate);
		
		if (_filterBg) {
			_filterBg.SetActiveRecursively(false);
		}
	}
	
	/// <summary>
	/// All tags start together and filters without a tag are skipped. Only the last tag's
	/// completion is hooked, and that handler does nothing.
	/// </summary>
	public void ShowTags()
	{
		int lastIndex = -1;
		
		for(int i=0; i<_filters.Count; i++)
		{
			if (_filters[i].PanelTag != null)
			{	
				_filters[i].PanelTag.StartTransition(UIPanelManager.SHOW_MODE.BRINGIN);
				lastIndex = i;
			}
		}
		
		if (lastIndex >= 0) {
			_filters[lastIndex].PanelTag.AddTempTransitionDelegate(this.OnTagBringInDelegate);	
		}
	}
	
	/// <summary>
	/// If no filter has a tag, the panels dismiss at once. Otherwise they wait until the last tag
	/// has finished dismissing.
	/// </summary>
	public void HideTags()
	{
		_transitionFinished = false;
		
		_filterBgButton.transform.collider.enabled = false;
		
		int lastIndex = -1;
		for(int i=0; i<_filters.Count; i++)
		{
			if (_filters[i].PanelTag != null)
			{
				lastIndex = i;
				_filters[i].PanelTag.StartTransition(UIPanelManager.SHOW_MODE.DISMISS);
			}
		}
		
		if (lastIndex >= 0) {
			_filters[lastIndex].PanelTag.AddTempTransitionDelegate(OnTagDismissDelegate);
		} else {
			StartHideTransition();
		}
	}
	
	/// <summary>
	/// After the final panel is in, _indexTransition passes the end and the chain is marked
	/// finished.
	/// </summary>
	public void StartNextFilterTransition(UIPanelBase panel, EZTransition transition)
	{
		//next button start transition
		_indexTransition++;
		
		if (_indexTransition <= _filters.Count-1)
		{
			_filters[_indexTransition].Panel.AddTempTransitionDelegate(this.StartNextFilterTransition);
			_filters[_indexTransition].Panel.StartTransition(UIPanelManager.SHOW_MODE.BRINGIN);
		}
		else
		{
			_transitionFinished = true;
		}
	}
	
	/// <summary>
	/// Counts down to -1, and only then marks the chain finished.
	/// </summary>
	public void StartNextFilterTransitionDismiss(UIPanelBase panel, EZTransition transition)
	{
		//next button start transition
		_indexTransition--;
		
		if (_indexTransition >= 0)
		{
			_filters[_indexTransition].Panel.AddTempTransitionDelegate(this.StartNextFilterTransitionDismiss);
			_filters[_indexTransition].Panel.StartTransition(UIPanelManager.SHOW_MODE.DISMISS);
		}
		else
		{
			_transitionFinished = true;
		}
	}
	
	public void OnFilterDismissDelegate(UIPanelBase panel, EZTransition transition) {
		if (_featureIcon) {
			_featureIcon.SetCurFrame(0);
		}
		if (_filterBg) {
			_filterBg.SetActiveRecursively(false);
		}
	}
	
	public void SetCurrentFilterName(string filterName)
	{
		_currentFilterName.Text = filterName;
	}

	public void OnFilterBringInDelegate(UIPanelBase panel, EZTransition transition)
	{
		ShowTags();
	}
	
	public void OnTagDismissDelegate(UIPanelBase panel, EZTransition transition)
	{
		StartHideTransition();
	}
	
	public void OnTagBringInDelegate(UIPanelBase panel, EZTransition transition)
	{
	}
	
	/// <summary>
	/// Acts only on taps made while no chain runs. ShowFilter toggles the menu closed, and Data is
	/// cast to string as set in CreateFilters.
	/// </summary>
	public void OnFilterInput(ref POINTER_INFO ptr) {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            if (_transitionFinished) {
                ShowFilter();
                string category = (string)ptr.targetObj.Data;
                EventFilterSelected(category);
            }
        }
    }

    /// <summary>
    /// A background tap only closes the menu; it never opens it.
    /// </summary>
    public void OnBgInput(ref POINTER_INFO ptr) {
        if (ptr.evt == POINTER_INFO.INPUT_EVENT.TAP) {
            if (_transitionFinished && _isShowingFilter) {
                ShowFilter();
            }
        }
    }
}
