/*
 * Item kinds, store categories and requirements are data edited in the inspector. ItemDatabase
 * loads every ItemData from a set of ItemDataList assets into a dictionary keyed by Id. While
 * loading, it tags each store entry with its list's colour and its owning item, then files it into
 * a StoreDatabase. Equippable kinds score themselves as one stat times a per-slot factor, unless a
 * positive fixed score is set. Lookups by key return null rather than throwing when nothing
 * matches.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ItemArmor : ItemEquippable
{
	public int _hitPoints;

	public int HitPoints{get{return _hitPoints;}}

	/// <summary>
	/// A positive _itemScore wins; otherwise the score is hit points times the armor factor, so 5
	/// hit points with Armor 3 gives 15.
	/// </summary>
	public override float GetScore ()
	{
		if(_itemScore > 0)
		return _itemScore;
		return _hitPoints * _statToPower.Armor;
	}

}

/// <summary>
/// Integer factors per equipment slot; Armor, Helmet and Shield are the names read through
/// _statToPower in the scoring overrides here.
/// </summary>
[System.Serializable]
public class StatToPowerTable
{
	public int _armor;
	public int _weapon;
	public int _helmet;
	public int _shield;

	
	public int Armor
	{
		get { return _armor; }
		set { _armor = value; }
	}
	public int Weapon
	{
		get { return _weapon; }
		set { _weapon = value; }
	}
	public int Helmet
	{
		get { return _helmet; }
		set { _helmet = value; }
	}
	public int Shield
	{
		get { return _shield; }
		set { _shield = value; }
	}
}
public class ItemCurrency : ItemData
{
	public int _hardCurrency;
	public int _softCurrency;
	 
	public int HardCurrency{get{return _hardCurrency;}}
	
	public int SoftCurrency{get{return _softCurrency;}}
}

public class ItemStatsModifier : ItemData
{
	public bool _respecPoints = false;
	public int _hitPoints;
	public int _stamina;
	public int _attack;
	public int _skillPoints;
	
	public bool RespecPoints{get{return _respecPoints;}}
	public int HitPoints{get{return _hitPoints;}}
	public int Stamina{get{return _stamina;}}
	public int Attack{get{return _attack;}}
	public int SkillPoints{get{return _skillPoints;}}
}

public class ItemSubscription : ItemData
{
	public string _subscriptionID;
	public int _hardCurrency;
	 
    public int HardCurrency{get{return _hardCurrency;}}
    public string SubscriptionID{get{return _subscriptionID;}}
}

public class ItemFiller : ItemData
{
	public string _link;
}
public class ItemDataList : ScriptableObject
{
    public ItemData[] _items;
    public Color _categoryColor = Color.white;

    public ItemData[] Items { get { return _items; } }
    public Color CategoryColor { get { return _categoryColor; } }
}

public class ItemDatabase : IEnumerable<ItemData>
{
    private Dictionary<string, ItemData> _database = new Dictionary<string, ItemData>();
    private StoreDatabase _storeDatabase = new StoreDatabase();

    /// <summary>
    /// Null entries are logged with their list's name and skipped. Items failing Validate are
    /// skipped without a log. A second item with an Id already present is logged, and the first one
    /// stays in the dictionary.
    /// </summary>
    public ItemDatabase(ItemDataList[] itemDataLists)
    {
        foreach (ItemDataList itemDataList in itemDataLists)
        {
            foreach (ItemData itemData in itemDataList.Items)
            {
                if (itemData == null)
                {
                    //log missing item
					Debug.LogWarning("Missing item at: "+itemDataList.name);
                }
                else
                {
                    // validate item
                    if (!itemData.Validate())
                        continue;

                    // insert into database
                    try
                    {
                        _database.Add(itemData.Id, itemData);
                    }
                    catch
                    {
                        //log duplicate item
						Debug.LogWarning("Duplicated item found in database: "+itemData.Id);
                    }
                    
                    // Each store entry gets its list's colour and a back-reference to its item
                    // before it is added, since StoreDatabase.Add builds its key from ItemData.Id.
                    for (int i = 0; i < itemData.StoreData.Length; ++i)
                    {
                        itemData.StoreData[i].CategoryColor = itemDataList.CategoryColor;
                        itemData.StoreData[i].ItemData = itemData;
                        _storeDatabase.Add(itemData.StoreData[i]);
                    }
                }
            }
        }
    }

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// The parameter is matched against item Ids; an unknown Id returns null instead of throwing.
    /// </summary>
    public ItemData this[string name]
    {
        get
        {
            ItemData itemData;

            if (_database.TryGetValue(name, out itemData))
                return itemData;

            return null;
        }
    }

    /// <summary>
    /// Enumerates the stored items in the dictionary's order, which need not follow the order of
    /// the lists.
    /// </summary>
    public IEnumerator<ItemData> GetEnumerator()
    {
        return _database.Values.GetEnumerator();
    }

    public StoreDatabase StoreDatabase
    {
        get
        {
            return _storeDatabase;
        }
    }
}

public class StoreDatabase : IEnumerable<StoreData>
{
    private Dictionary<string, StoreData> _database = new Dictionary<string, StoreData>();

    System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
    {
        return GetEnumerator();
    }

    /// <summary>
    /// Entries that fail Validate are dropped silently. The key joins the owning item's Id and the
    /// entry's Id with an underscore, so "sword" and "gold" give "sword_gold". A repeated key logs
    /// an error and keeps the first entry.
    /// </summary>
    public void Add(StoreData item)
    {
        if (!item.Validate())
            return;

        try
        {
            _database.Add(item.ItemData.Id + "_" + item.Id, item);
        }
        catch
        {
            //log store database duplicate item
            Debug.LogError("Duplicated item found in store database: " + item.ItemData.Id);
        }
    }
    
    /// <summary>
    /// Fills a new database with a ShallowCopy of each entry; every copy goes through Add again, so
    /// it is validated and keyed by the same rule.
    /// </summary>
    public StoreDatabase DeepCopy()
    {
        StoreDatabase result = new StoreDatabase();
        foreach (StoreData item in this)
        {
            StoreData storeData = item.ShallowCopy();
            result.Add(storeData);
        }

        return result;
    }

    public IEnumerator<StoreData> GetEnumerator()
    {
        return _database.Values.GetEnumerator();
    }

    /// <summary>
    /// Expects the combined "itemId_storeId" key built in Add, and returns null when that key is
    /// absent.
    /// </summary>
    public StoreData this[string name]
    {
        get
        {
            StoreData storeData;

            if (_database.TryGetValue(name, out storeData))
                return storeData;

            return null;
        }
    }
}

public class ItemHelmet : ItemEquippable
{
	public int _hitPoints;

	public float _xpFactor;

	public float _softCurrencyFactor;


	public int HitPoints{get{return _hitPoints;}}

	public float XpFactor{get{return _xpFactor;}}

	public float SoftCurrencyFactor{get{return _softCurrencyFactor;}}

	/// <summary>
	/// A positive _itemScore wins; otherwise the score is hit points times the helmet factor, so
	/// the XP and soft-currency factors do not count toward it.
	/// </summary>
	public override float GetScore ()
	{
		if(_itemScore > 0)
		return _itemScore;
		return _hitPoints * _statToPower.Helmet;
	}
}

public class ItemShield : ItemEquippable
{
	public int _stamina;

	public int Stamina{get{return _stamina;}}

	/// <summary>
	/// Same rule as the other kinds, using stamina and the shield factor: 4 stamina with Shield 2
	/// scores 8.
	/// </summary>
	public override float GetScore ()
	{
		if(_itemScore > 0)
		return _itemScore;
		return _stamina * _statToPower.Shield;
	}
}
[System.Serializable]
public class StoreCategoryData
{
    public string _categoryId;
    [TextId]
    public string _categoryName;
    public GameObject _iconPrefab;
    public GameObject _tagPrefab;
    public bool _isAlignedByEquipped = true;

    public string CategoryId
    {
        get { return _categoryId; }
        set { _categoryId = value; }
    }

    public string CategoryName
    {
        get { return _categoryName; }
        set { _categoryName = value; }
    }

    public GameObject IconPrefab
    {
        get { return _iconPrefab; }
        set { _iconPrefab = value; }
    }

    public GameObject TagPrefab
    {
        get { return _tagPrefab; }
        set { _tagPrefab = value; }
    }

    public bool IsAlignedByEquipped
    {
        get { return _isAlignedByEquipped; }
    }
}

public class StoreCategoryDataList : ScriptableObject
{
    public StoreCategoryData[] _categories;

    public StoreCategoryData[] Categories
    {
        get { return _categories; }
    }

    /// <summary>
    /// Scans the categories in order and returns the name of the first one whose Id matches, or an
    /// empty string when none does.
    /// </summary>
    public string GetCategoryName(string categoryId)
    {
        foreach (StoreCategoryData categoryData in _categories)
        {
            if (categoryData.CategoryId == categoryId)
                return categoryData.CategoryName;
        }

        return string.Empty;
    }
}


[System.Serializable]
public class Requirement
{
    public int _minimumLevel;
    public string[] _requiredTags;
    public string[] _excludedTags;

    /// <summary>
    /// Each value uses a separate bit, so several failures can be OR-ed into one result: failing
    /// both the level and the excluded tags gives 5, and 0 means nothing failed.
    /// </summary>
    [System.Serializable]
    public enum CheckResult
    {
        Success = 0,
        FailedMinimumLevel = 1,
        FailedRequiredTags = 1 << 1,
        FailedExcludedTags = 1 << 2,
    }

    public string[] ExcludedTags
    {
        get { return _excludedTags; }
    }
    public int MinimumLevel
    {
        get { return _minimumLevel; }
    }
    public string[] RequiredTags
    {
        get { return _requiredTags; }
    }
}
