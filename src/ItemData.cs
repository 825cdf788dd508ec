/*
 * Defines the base item asset: an id, text ids for name and description, a thumbnail prefab
 * resolved through AssetId, and an array of StoreData entries. Validate rejects items whose id is
 * empty or contains a space. GetItemType maps an instance to the ItemType enum by testing its
 * runtime type. Add and Remove do nothing here and are virtual, so subclasses may override them.
 * The gift helpers rebuild _storeData one slot longer to append a Gift entry, and
 * GetLastStoreDataOrderNumber reports the highest order among entries whose id does not start with
 * Gift.
 */
using System;
using UnityEngine;

public class ItemData : UnityEngine.ScriptableObject
{
    public enum ItemType
    {
        Equippable,
        Potion,
        Currency,
        StatsModifier,
        Subscription,
        Set,
        Filler,
        /// <summary>
        /// Returned by GetItemType when no listed subclass matches, including for a null item.
        /// </summary>
        NONE
    }

    public string _id;
    [TextId]
    public string _name;
    [TextId]
    public string _description;

    [LateAttribute]
    public GameObject _thumbImagePrefab;
    [HideInInspector]
    public string _thumbImagePrefabId;

    public string Id
    {
        get { return _id; }
        set { _id = value; }
    }

    public string Name
    {
        get { return _name; }
    }

    public string Description
    {
        get { return _description; }
    }

    public GameObject ThumbImagePrefab
    {
        get { return AssetId.Resolve<GameObject>(_thumbImagePrefab, _thumbImagePrefabId); }
    }

    public StoreData[] _storeData;
    public StoreData[] StoreData {
        get { return _storeData; }
    }

    public virtual void Add(PlayerController playerController)
    {
    }

    public virtual void Remove(PlayerController playerController)
    {
    }

    public virtual bool Validate()
    {
        // Null and empty ids are both rejected; passing this asset as the log context lets Unity
        // highlight it from the console.
        if (string.IsNullOrEmpty(_id))
        {
            UnityEngine.Debug.LogWarning("Item disabled: Empty Id: ", this);
            return false;
        }

        // Only the space character is checked; other whitespace passes.
        if (_id.Contains(" "))
        {
            UnityEngine.Debug.LogWarning("Item disabled: Id cannot contain spaces: " + _id, this);
            return false;

        }

        return true;
    }

    public static ItemType GetItemType(ItemData item)
    {
        // The tests run in this order and the first match wins; a null item fails every is test
        // and falls through to NONE.
        if (item is ItemEquippable)
        {
            return ItemType.Equippable;
        }
        else if (item is ItemPotion)
        {
            return ItemType.Potion;
        }
        else if (item is ItemCurrency)
        {
            return ItemType.Currency;
        }
        else if (item is ItemStatsModifier)
        {
            return ItemType.StatsModifier;
        }
        else if (item is ItemSubscription)
        {
            return ItemType.Subscription;
        }
        else if (item is ItemSet)
        {
            return ItemType.Set;
        } else if (item is ItemFiller) {
            return ItemType.Filler;
        }
        else
            return ItemType.NONE;
    }

    /// <summary>
    /// Exposed in the asset's inspector context menu.
    /// </summary>
    [UnityEngine.ContextMenu("Add Gift StoreData")]
    public bool AddGiftStoreData()
    {   
        // Tracks the largest Order among existing entries; it stays 0 for an empty array, so the
        // gift then gets order 200.
        int highestStoreDataOrderNum = 0;;        
        StoreData[] newStoreDataArray;
		// Gift StoreData List
		StoreData[] tempStoreDataArray = _storeData;
		// New Temp StoreData	
		newStoreDataArray = new StoreData[tempStoreDataArray.Length + 1];
        // Goes through the whole array
		for (int i = 0; i < tempStoreDataArray.Length; i++)
		{
            // Check if it already has a Gift StoreData in the array
			if (tempStoreDataArray[i].Id == "Gift")
			{
                // An existing Gift entry stops the method before _storeData is replaced, so the
                // array is left untouched and false reports that nothing was added.
                return false;
			}
			// Add the old StoreData			
			newStoreDataArray[i] = tempStoreDataArray[i];
            // Example: orders 100, 300 and 200 leave the maximum at 300, so the new gift below
            // gets order 500.
            if (newStoreDataArray[i].Order > highestStoreDataOrderNum)
            {
                highestStoreDataOrderNum = newStoreDataArray[i].Order;
            }
		}
        // Adds a new Gift StoreData
        StoreData newGift = new StoreData();
        newGift.SetAsGift(highestStoreDataOrderNum + 200); // +200 to keep the Store order the same as it was
        newStoreDataArray[tempStoreDataArray.Length] = newGift;

        _storeData = newStoreDataArray;

        return true;
    }

    /// <summary>
    /// Here the caller picks the order. An existing Gift entry is updated to that order in place,
    /// and then false is returned without growing the array.
    /// </summary>
    public bool AddGiftStoreData(int order)
    {
        StoreData[] tempStoreDataArray = _storeData;
        StoreData[] newStoreDataArray = new StoreData[tempStoreDataArray.Length + 1]; 
        for (int i = 0; i < tempStoreDataArray.Length; i++)
        {
            // Check if it already has a Gift StoreData in the array
            if (tempStoreDataArray[i].Id == "Gift")
            {
                tempStoreDataArray[i].SetAsGift(order);
                return false;
            }
            // Add the old StoreData			
            newStoreDataArray[i] = tempStoreDataArray[i];
        } 
        // Adds a new Gift StoreData
        StoreData newGift = new StoreData();
        newGift.SetAsGift(order);
        newStoreDataArray[tempStoreDataArray.Length] = newGift;

        _storeData = newStoreDataArray;

        return true;
    }

    /// <summary>
    /// Gets the StoreData last StoreData Order number.
    /// </summary> 
    /// <returns>The last StoreData order number.</returns>
    public int GetLastStoreDataOrderNumber()
    {
        int highestStoreDataOrderNum = 0;
        for (int i = 0; i < _storeData.Length; i++)
        {
            // StartsWith skips any id beginning with Gift, not only the exact Gift id the add
            // methods match. Example: Basic 100, Gift 500, Premium 300 gives 300; an empty array
            // gives 0.
            if (!_storeData[i].Id.StartsWith("Gift") && _storeData[i].Order > highestStoreDataOrderNum)
            {
                highestStoreDataOrderNum = _storeData[i].Order;
            }  
        }
        return highestStoreDataOrderNum;
    }
}
