/*
 * Keeps the player's items as counted stacks keyed by item id and saves and loads them as
 * id/amount pairs. One-time consumables are keyed by item id, separator and store entry id, with a
 * renamed copy of the item as their entry, and their keys are also listed in _oneTimeConsumables.
 * Load rebuilds those entries and that list by calling AddItemOneTimeConsumable again, because
 * Save writes only the stacks.
 */
using System.Collections.Generic;
using System.Collections;

public class PlayerInventory : IEnumerable<ItemInventory> 
{
	private const string SAVE_INVENTORY = "Items";

    /// <summary>
    /// Maps an item id to its stack. The one-time consumable keys described above also live here.
    /// </summary>
    Dictionary<string, ItemInventory> _inventory = new Dictionary<string, ItemInventory>();
    
    /// <summary>
    /// Gets one key per unit added, so a key bought twice appears twice.
    /// </summary>
    List<string> _oneTimeConsumables = new List<string>();

    IEnumerator IEnumerable.GetEnumerator() 
    {
        return GetEnumerator();
    }

    public ItemInventory this[string name]
    {
        // An id that is not held returns null rather than throwing.
        get
        {
            ItemInventory item;
            if( _inventory.TryGetValue( name, out item ) ) return item;
            else return null;
        }
    }

    public void AddItem( ItemData itemData )
    {
        ItemInventory item;
        if( _inventory.TryGetValue( itemData.Id, out item ) )
        {
            // An existing potion stack is left unchanged by this overload; only the two-argument
            // overload adds to it. A first potion still starts at 1.
            if (ItemData.GetItemType(itemData) == ItemData.ItemType.Potion)
            {
                UnityEngine.Debug.LogWarning("Ooops, to add an potion you must use PlayerInventory.AddItem(Item, Amount) method!");
            }
            else
            {
                item.Amount++;
            }
            // The stack is written back after Amount changes, which is needed if ItemInventory is
            // a value type.
            _inventory[ itemData.Id ] = item;
        }
        else
        {
            item = new ItemInventory();
            item.ItemData = itemData;
            item.Amount = 1;
            _inventory.Add( itemData.Id, item );
        }
    }

    public void AddItem( ItemData itemData, int amount )
    {
        ItemInventory item;
        if (_inventory.TryGetValue(itemData.Id, out item))
        {
            item.Amount += amount;
            _inventory[itemData.Id] = item;
        }
        else
        {
            item = new ItemInventory();
            item.ItemData = itemData;
            item.Amount = amount;
            _inventory.Add(itemData.Id, item);
        }
    }

    public void AddItemOneTimeConsumable( StoreData storeData )
    {
        ItemInventory item;
        
        // For store entry S1 of item Sword the key is Sword, then the separator, then S1. Each
        // store entry therefore gets its own stack apart from the plain item.
        string itemId = storeData.ItemData.Id + StoreData.OneTimeSeparator + storeData.Id;
        
        ItemData itemInstance = (ItemData) UnityEngine.Object.Instantiate( storeData.ItemData );

        // The copy takes the composite key as its Id, so Save, RemoveItem and IsItemUsed find this
        // entry through ItemData.Id.
        itemInstance.Id = itemId;
            
        if( _inventory.TryGetValue( itemId, out item ) )
        {
            item.Amount++;
            _inventory[ itemId ] = item;
            
            // The entry keeps its first copy, so this one is not needed.
            UnityEngine.Object.Destroy( itemInstance );
        }
        else
        {
            item = new ItemInventory();
            item.ItemData = itemInstance;
            item.Amount = 1;
            _inventory.Add( itemId, item );
        }
        
        _oneTimeConsumables.Add( itemId );
    } 

    /// <summary>
    /// This takes one unit from the stack. It returns true only when the stack reaches zero and is
    /// removed; a stack of 2 drops to 1 and returns false, and an absent id also returns false.
    /// </summary>
    public bool RemoveItem( ItemData itemData )
    {
        ItemInventory item;
        if( _inventory.TryGetValue( itemData.Id, out item ) )
        {
            item.Amount--;
            if( item.Amount <= 0 )
            {
                _inventory.Remove( itemData.Id );
                return true;
            }
            else
            {
                _inventory[ itemData.Id ] = item;
            }
        }
        return false;
    }

	public int GetItemAmount(ItemData itemData)
	{
		ItemInventory item;
		if( _inventory.TryGetValue( itemData.Id, out item ) )
		{
			return item.Amount;
		}
        return 0;
	}
    
    public int GetItemAmount (string itemId)
	{
		ItemInventory item;
		if (_inventory.TryGetValue(itemId, out item))
		{
			return item.Amount;
		}
		return 0;
	}
    
    public bool IsItemUsed (StoreData sd)
    {
        ItemInventory item;
		// This is true once the store entry has ever been added and not fully removed, whatever
		// the count.
		if (_inventory.TryGetValue(sd.ItemData.Id + StoreData.OneTimeSeparator + sd.Id, out item))
		{
			return true;
		}
		return false;
    }

    public void ConsumeItemHealthPotion()
    {
        // The consumption is reported before the lookup, so the report is sent even when no potion
        // is held.
        FlurryManager.Instance.ConsumeItemHealthPotion();
        ItemInventory item;
		if( _inventory.TryGetValue( "HealthPotion", out item ) )
		{
			// RemoveItem looks up by item.ItemData.Id, so this only decrements if that Id equals
			// the "HealthPotion" key.
			RemoveItem(item.ItemData);
		}
    }
    
    public void ConsumeItemStaminaPotion()
    {
        FlurryManager.Instance.ConsumeItemStaminaPotion();
        ItemInventory item;
		if( _inventory.TryGetValue( "StaminaPotion", out item ) )
		{
			RemoveItem(item.ItemData);
		}
    }

    public void ConsumeItemAttackPotion()
    {
        FlurryManager.Instance.ConsumeItemAttackPotion();
        ItemInventory item;
		if( _inventory.TryGetValue( "AttackPotion", out item ) )
		{
			RemoveItem(item.ItemData);
		}
    }
    public int GetHealthPotionAmount()
    {
        ItemInventory item;
        if (_inventory.TryGetValue("HealthPotion", out item))
        {
            return item.Amount;
        }
        return 0;
    }
    
    public int GetStaminaPotionAmount()
    {
        ItemInventory item;
        if (_inventory.TryGetValue("StaminaPotion", out item))
        {
            return item.Amount;
        }
        return 0;
    }
    
    public int GetAttackPotionAmount()
    {
        ItemInventory item;
        if (_inventory.TryGetValue("AttackPotion", out item))
        {
            return item.Amount;
        }
        return 0;
    }

    public IEnumerator<ItemInventory> GetEnumerator()
    {
        return _inventory.Values.GetEnumerator();
    }

    /// <summary>
    /// Clears counts and the one-time consumable list.
    /// </summary>
    public void Reset()
    {
        // New collections are assigned rather than cleared, so a list handed out earlier by
        // GetListOfOneTimeConsumables keeps its old contents.
        _inventory = new Dictionary<string, ItemInventory>();
        _oneTimeConsumables = new List<string>();
    }

    public void Save(SaveObject saveObject, SaveDocument document)
    {
        SaveArray saveItems = new SaveArray();
        // Values are copied to a list first, and each one is written as a pair: [id, amount].
        List<ItemInventory> inventoryCopy = new List<ItemInventory>( _inventory.Values );
        foreach( ItemInventory item in inventoryCopy )
        {
            SaveArray itemArray = new SaveArray();
            itemArray.Add( item.ItemData.Id );
            itemArray.Add( item.Amount );
            saveItems.Add( itemArray );
        }
        saveObject[ SAVE_INVENTORY ] = saveItems;
    }

    public void Load(SaveObject saveObject, SaveDocument document)
    {
        // Load does not reset first; the loaded amounts are added onto whatever the inventory
        // already holds.
        SaveArray saveItems = (SaveArray) saveObject[ SAVE_INVENTORY ];
        foreach( SaveArray itemArray in saveItems )
        {
            ItemInventory item = new ItemInventory();
            string id = (string) itemArray[ 0 ];
            item.Amount = (int) itemArray[ 1 ];

            // If no GameManager exists, loading stops at the first saved entry.
            if (GameManager.Instance == null)
            {
                return;
            }

            ItemData itemData = GameManager.Instance.ItemDatabase[id];
            // This uses UnityEngine.Object's bool conversion, which is false for a null or
            // destroyed object. An id that is not in the database is treated as a one-time
            // consumable key.
            if( itemData )
            {
                AddItem( itemData, item.Amount );
            }
            // Check if it is an OneTimeConsumable StoreData
            else
            {
                // Two parts are the item id and the store entry id, and a third part is a suffix
                // that is added back to a copy of the store entry.
                string[] idSplit = id.Split( StoreData.OneTimeSeparator );
                if( idSplit.Length >= 2 )
                { 
                    itemData = GameManager.Instance.ItemDatabase[ idSplit[ 0 ] ];
                    if( itemData )
                    { 
                        foreach( StoreData sd in itemData._storeData )
                        {
                            if( sd.Id == idSplit[ 1 ] )
                            { 
                                StoreData sdCopy = sd.ShallowCopy();
                                if( idSplit.Length == 3 ) sdCopy.AddIdSuffix( idSplit[2] );
                                // Each call adds one, so it is called once per saved unit.
                                for( int n = 0; n < item.Amount; n++ ) AddItemOneTimeConsumable( sdCopy );
                                break;
                            }
                        }
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// This returns the live list, so changes made by the caller change the inventory's list.
    /// </summary>
    public List<string> GetListOfOneTimeConsumables () { return _oneTimeConsumables; }
}
