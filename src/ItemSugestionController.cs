/*
 * Builds store suggestion lists into a caller-supplied ArrayList of StoreData entries. For an
 * equipment slot it collects the store's and the player's items of that slot, scores them with
 * GetScore, and picks the cheapest step up: the lowest-scoring mini-store-visible item that still
 * beats the player's best. Potion and potion-pack suggestions scan the same store database by item
 * type. Every addition goes through AddItemToList, which applies the full-store or mini-store
 * visibility flag and skips entries already in the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public static class ItemSugestionController
{
	
	private static void GetStoreElements(ref IEnumerable<StoreData> queryStore, bool fullStore)
	{
		// Both branches take every entry of StoreDatabase, so fullStore only takes effect later,
		// in AddItemToList.
		if(fullStore)	queryStore = GameManager.Instance.StoreDatabase.Select(i=> i);
		else queryStore = GameManager.Instance.StoreDatabase.Select(i=> i);
	}
	
	private static ItemEquippable FindBestItemOnStore(ref ArrayList selectedCandidates)
	{
		ItemEquippable best = null;
		foreach(StoreData candidate in selectedCandidates)
		{
			ItemEquippable item = candidate.ItemData as ItemEquippable;
			// With >=, a later item with an equal score replaces an earlier one.
			if(best == null || item.GetScore() >= best.GetScore())
			{
				best = item;
			}
		}
		return best;
	}
		
	private static ItemEquippable FindBestItemOwnedByPlayer(ArrayList ownedItens)
	{
		ItemEquippable best = null;
		foreach(ItemInventory owned in ownedItens)
		{
			ItemEquippable item = owned.ItemData as ItemEquippable;
			if(best == null || item.GetScore() >= best.GetScore())
			{
				best = item;
			}					
		}
		return best;
	}
	
	private static ArrayList  ExtractStoreInformation(IEnumerable<StoreData> queryStore, ItemEquippable.EquipType type)
	{
		ArrayList selectedCandidates = new ArrayList();
		foreach(StoreData storeData in queryStore)
		{
			ItemEquippable equippable = storeData.ItemData as ItemEquippable;
			if(equippable && (ItemEquippable.GetEquipType(equippable)) == type)
			{
				selectedCandidates.Add(storeData);
			}
		}
		return selectedCandidates;
	}
	
	private static ArrayList ExtractPlayerInformation(PlayerProfile playerProfile, ItemEquippable.EquipType type)
	{
		// Keeps the inventory entries whose ItemData converts to true.
		var ownedItems = playerProfile.PlayerInventory.Where(i=> i.ItemData);
		ArrayList selectedCandidates = new ArrayList();
		
		foreach(ItemInventory owned in ownedItems)
		{
			ItemEquippable equippable = owned.ItemData as ItemEquippable;
			
			if(equippable && (ItemEquippable.GetEquipType(equippable)) == type)
			{
				selectedCandidates.Add(owned);
			}
		}
		return selectedCandidates;
	}

	private static ItemEquippable FindRecomendedItem(ArrayList selectedCandidates, ItemEquippable recomendedItem, ItemEquippable bestItemOwned)
	{
		
		// The recommendation only moves to a lower score, so it settles on the lowest candidate
		// score strictly above the best owned. For example, with owned 10 and visible store items
		// 8, 12 and 20, it starts at 20, rejects 8 and ends at 12. If no candidate qualifies, the
		// best store item is kept.
		foreach(StoreData candidate in selectedCandidates)
		{
			ItemEquippable item = candidate.ItemData as ItemEquippable;
			bool available = false;
			// The check uses VisibleOnMiniStore whatever fullStore is, and one visible entry is
			// enough.
			for(int u=0;u<item.StoreData.Count();u++)
			{
				if(item.StoreData[u].VisibleOnMiniStore)
				{
					available = true;
				}
			}
			if(available)
			{
				float scoreCandidate = item.GetScore();
				if(scoreCandidate > bestItemOwned.GetScore() && scoreCandidate < recomendedItem.GetScore()) 
				{
					recomendedItem = item;
				}
			}
		}
		return recomendedItem;
	}
	
	public static void GetSuggestedItemOfType(ref ArrayList result, PlayerProfile playerProfile, ItemEquippable.EquipType type, bool fullStore)
	{
		IEnumerable<StoreData> queryStore = null;
		GetStoreElements(ref queryStore,fullStore);
		
		ArrayList selectedCandidates = new ArrayList();;
		ArrayList selectedPlayerInfo = new ArrayList();;
		
		selectedCandidates = ExtractStoreInformation(queryStore, type);
		selectedPlayerInfo = ExtractPlayerInformation(playerProfile,type);
		
		ItemEquippable bestItemOwned = FindBestItemOwnedByPlayer(selectedPlayerInfo);
		ItemEquippable recomendedItem = null;
		
		ItemEquippable bestOnStore = null;
		bestOnStore = FindBestItemOnStore(ref selectedCandidates);
		
		// Nothing is suggested for a slot that the player owns nothing of or the store sells nothing of.
		if(bestItemOwned == null || bestOnStore == null) return;
		
		recomendedItem = bestOnStore;
		
		recomendedItem = FindRecomendedItem(selectedCandidates,recomendedItem, bestItemOwned);
		
		float scoreValueBestOwned = bestItemOwned.GetScore();
		float scoreValueStore = bestOnStore.GetScore();
		
		// Compares against the best store item rather than the recommendation. An item is
		// suggested only when the store holds something strictly better than what the player owns.
		if(scoreValueBestOwned < scoreValueStore)
		{
			// Offers every store listing of the chosen item; AddItemToList drops the ones hidden
			// in this store mode.
			for(int k=0;k<recomendedItem.StoreData.Count();k++)
			{
				AddItemToList(ref result, recomendedItem.StoreData[k], fullStore);
			}
		}
	}
	
	public static void GetSpecialSuggestedItemOfType(ref ArrayList result, PlayerProfile playerProfile, ItemEquippable.EquipType type, bool fullStore)
	{
		GetSuggestedItemOfType(ref result, playerProfile, type, fullStore);
		// The health potion suggestion is added whether or not an equipment item was suggested.
		GetPotionSugestion(ref result, PlayerPotionSystem.PotionTypes.Health,  fullStore);
	}
	
	private static void AddItemToList(ref ArrayList list, StoreData data, bool fullStore)
	{
		if((fullStore && data.VisibleOnStore) || (!fullStore && data.VisibleOnMiniStore))
		{
			// Keeps the list free of duplicates when several calls add the same listing.
			if(!list.Contains(data))
				list.Add(data);
		}
	}
	
	public static void GetAllSuggestedItens(ref ArrayList result, PlayerProfile playerProfile, bool fullStore)
	{
		ArrayList suggestions = new ArrayList();
		GetSuggestedItemOfType(ref suggestions, playerProfile, ItemEquippable.EquipType.Weapon, fullStore);
		GetSuggestedItemOfType(ref suggestions, playerProfile, ItemEquippable.EquipType.Armor, fullStore);
		GetSuggestedItemOfType(ref suggestions, playerProfile, ItemEquippable.EquipType.Shield, fullStore);
		GetSuggestedItemOfType(ref suggestions, playerProfile, ItemEquippable.EquipType.Helmet, fullStore);
		// The slot results are built in a separate list so duplicates are removed among the four
		// slots. They are then appended to result without checking what result already holds.
		foreach(StoreData suggestion in suggestions)
		{
			result.Add(suggestion);
		}
		suggestions.Clear();
	}
	
	public static void GetPotionSugestion(ref ArrayList result, PlayerPotionSystem.PotionTypes type, bool fullStore)
	{
		IEnumerable<StoreData> queryStore = null;
		GetStoreElements(ref queryStore,fullStore);
		
		foreach(StoreData data in queryStore)
		{
			ItemPotion potion = data.ItemData as ItemPotion;
			if(potion && potion.Type == type)
			{
				for(int k=0;k<potion.StoreData.Count();k++)
				{
					AddItemToList(ref result, potion.StoreData[k], fullStore);
				}
			}
		}
	}
	
	public static void GetPotionPackSugestion(ref ArrayList result, bool fullStore)
	{
		IEnumerable<StoreData> queryStore = null;
		GetStoreElements(ref queryStore,fullStore);
		
		foreach(StoreData data in queryStore)
		{
			ItemSet set = data.ItemData as ItemSet;
			if(set)
			{
				bool hasNonPotion = false;
				// A set with no elements counts as potions only, so its listings are added too.
				for(int i=0;i<set.Elements.Length;i++)
				{
					ItemPotion potion = set.Elements[i] as ItemPotion;
					if(potion == null)
					{
						hasNonPotion = true;break;
					}
				}
				if(!hasNonPotion)
				{
					for(int k=0;k<set.StoreData.Count();k++)
					{
						AddItemToList(ref result, set.StoreData[k], fullStore);
					}
				}
			}
		}
	}
}
