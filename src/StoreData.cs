/*
 * A serializable store entry edited in the inspector. It holds identity, visibility, costs,
 * requirement and display settings, plus item data and a category color set at runtime. Validate
 * rejects ids that are empty or contain spaces. SetAsGift and AddIdSuffix build one-time gift
 * entries by appending a suffix after OneTimeSeparator, and RestoreGiftId returns the id to its
 * base form.
 */
using System;
using UnityEngine;

[Serializable]
public class StoreData {
    public string _id;
    public int _order;
    public bool _visibleOnStore = true;
    public bool _visibleOnMiniStore = true;
    public bool _keepVisibleOnStoreIfOwned = false;
    public bool _sugestedItem = false;
    public bool _oneTimeConsumable = false;
    public string _category;
    public Requirement _requirement;
    public Color _cardBgColor = Color.white;
    public GameObject _promoBadge0;
    public GameObject _promoBadge1;
    public Cost _buyCost;
    public Cost _sellCost;
    public IAPCost _iapCost;
    private Color _categoryColor = Color.white;
    private ItemData _itemData;
    
    public string Id
    {
        get{return _id;}
        set{_id = value;}
    }

    public ItemData ItemData
    {
        get{return _itemData;}
        set{_itemData = value;}
    }
    
    public int Order
    {
        get{return _order;}
    }
    
    public bool VisibleOnStore
    {
        get{return _visibleOnStore;}
        set{_visibleOnStore = value;}
    }
    
    public bool VisibleOnMiniStore
    {
        get{return _visibleOnMiniStore;}
    }

    public bool KeepVisibleOnStoreIfOwned
    {
        get{return _keepVisibleOnStoreIfOwned;}
    }
    
    public bool SugestedItem
    {
        get{return _sugestedItem;}
    }
    
    public bool OneTimeConsumable
    {
        get{return _oneTimeConsumable;}
        set{_oneTimeConsumable = value;}
    }
    
    public string Category
    {
        get{return _category;}
    }
    
    public GameObject PromoBadge0
    {
        get{return _promoBadge0;}
    }
    
    public GameObject PromoBadge1
    {
        get{return _promoBadge1;}
    }
    
    public Requirement Requirement
    {
        get{return _requirement;}
    }
    
    public Color CardBgColor
    {
        get{return _cardBgColor;}
    }
    
    public Color CategoryColor
    {
        get{return _categoryColor;}
        set{_categoryColor = value;}
    }
    
    public Cost BuyCost
    {
        get{return _buyCost;}
    }
    
    public Cost SellCost
    {
        get{return _sellCost;}
    }
    
    public IAPCost IapCost
    {
        get{return _iapCost;}
        set{_iapCost = value;}
    }
    
    /// <summary>
    /// MemberwiseClone copies field by field, so reference-type fields such as the item data and
    /// the badge objects stay shared with the original.
    /// </summary>
    public StoreData ShallowCopy()
    {
        return (StoreData)this.MemberwiseClone();
    }

    public bool Validate()
    {
        if(string.IsNullOrEmpty(_id))
        {
            Debug.LogWarning("Store Item disabled: Empty Id: ", _itemData);
            return false;
        }
        if(_id.Contains(" "))
        {
            Debug.LogWarning("Store Item disabled: Id cannot contain spaces: " + _id, _itemData);
            return false;
        }
        return true;
    }

    public static char OneTimeSeparator = '^';

    public void AddIdSuffix(string suffix)
    {
        // Example: the id Gift with suffix 7 becomes Gift^7. Calling this again stacks another
        // suffix, so RestoreGiftId is needed to start over.
        _id = _id + OneTimeSeparator + suffix;
    }

    public void RestoreGiftId()
    {
        _id = "Gift";
    }

    /// <summary>
    /// Turns the entry into a gift that is hidden from both the store and the mini store; order
    /// sets its position.
    /// </summary>
    public void SetAsGift(int order)
    {
        _id = "Gift";
        _category = "Gift";
        _visibleOnStore = false;
        _visibleOnMiniStore = false;
        _order = order;
    }
}
