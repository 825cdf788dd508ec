/*
 * Holds the parts of one store filter row: its label, icon and tag anchors, button, main panel and
 * optional tag panel. SetInfo fills them from a StoreCategoryData. FilterController creates one
 * per category, calls SetInfo and drives the Panel and PanelTag transitions.
 */
using UnityEngine;

public class StoreFilterHandle : MonoBehaviour {
	
	public SpriteText _filterName;
	public GameObject _filterIconAnchor;
	public GameObject _filterTagAnchor;
	
	public UIButton _filterButton;
	public UIPanel _panel;
	public UIPanel _panelTag;
	
	public GameObject FilterIconAnchor{
		get {return _filterIconAnchor;}
		set {_filterIconAnchor = value;}
	}
	
	public GameObject FilterTagAnchor{
		get {return _filterTagAnchor;}
		set {_filterTagAnchor = value;}
	}
	
	public SpriteText FilterName{
		get {return _filterName;}
		set {_filterName = value;}
	}
	
	public UIButton FilterButton{
		get {return _filterButton;}
		set {_filterButton = value;}
	}
	
	public UIPanel Panel{
		get {return _panel;}
		set {_panel = value;}
	}	
	
	public UIPanel PanelTag{
		get {return _panelTag;}
		set {_panelTag = value;}
	}	

	/// <summary>
	/// Icon and tag prefabs are spawned under their anchors only when they are set. _panelTag keeps
	/// its assigned value unless a tag is spawned, and FilterController treats a null PanelTag as a
	/// row with no tag.
	/// </summary>
	public void SetInfo(StoreCategoryData categoryData)
	{
		if (categoryData.IconPrefab != null)
		{
        	GameObject go = Instantiate(categoryData.IconPrefab) as GameObject;
        	Utils.SetParent(go.transform, _filterIconAnchor.transform);
		}
		
		if (categoryData.TagPrefab != null)
		{
			// skip adding the tag for sales for subscribers
			if ((GWallet.IsSubscriptionAvailable() && GWallet.isSubscriber() != 0) || categoryData.CategoryId != "Bank") {
	        	// Reached for any category other than "Bank". For "Bank" it is reached only when
	        	// subscriptions are available and isSubscriber returns a nonzero value.
	        	GameObject go = Instantiate(categoryData.TagPrefab) as GameObject;
	        	Utils.SetParent(go.transform, _filterTagAnchor.transform);
				
				_panelTag = go.GetComponent<UIPanel>();
			}
		}
		
		// The label keeps its prefab text when the localized lookup returns null or empty.
		string text = LocaleManager.GetString(categoryData.CategoryName);
        if (!string.IsNullOrEmpty(text)) {
        	_filterName.Text = text;
        }
		
	}	
}
