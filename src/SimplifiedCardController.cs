/*
 * Fills a compact item card with the item's name, a thumbnail instance placed under the icon
 * anchor, and one stat name and number chosen by item type. Fill stores the profile first, because
 * an equippable item is compared with the gear equipped in the same slot, which sets the arrows
 * and number colour. Potions, stat tomes and currency packs each hide arrows or labels in their
 * own way.
 */
using UnityEngine;

public class SimplifiedCardController : MonoBehaviour 
{
	/// <summary>
	/// Localized labels placed in the stat name field; which one is used depends on the item type.
	/// </summary>
	public string _statHp;
	public string _statAttack;
	public string _statStamina;
	public string _statSkill;

	public GameObject _itemName;
	public GameObject _itemStatName;
	public GameObject _itemStatNumber;
	
	public GameObject _arrowUp;
	public GameObject _arrowDown;

	public GameObject _iconPosition;

	/// <summary>
	/// Colours for the stat number when the item beats or trails the equipped gear; tomes and
	/// potions always use the up colour.
	/// </summary>
	public Color _statDownColor = Color.red;
	public Color _statUpColor = Color.blue;

	/// <summary>
	/// Set by Fill and read only when comparing equippable items.
	/// </summary>
	private PlayerProfile _playerProfile;
	private GameObject _itemIcon;

	// Method FillCard
	//------------------------------------------------------------------------
	public void Fill(ItemData item, PlayerProfile playerProfile)
	{
		// Stored before HandleItem because the equippable comparison reads it.
		_playerProfile = playerProfile;

		HandleItem(item);
	}

	// Private Methods
	//--------------------------------------------------------------	
	private void HandleItem(ItemData item)
	{		
		_itemName.GetComponent<SpriteText>().Text = item.Name;

		if(item.ThumbImagePrefab)
		{
			// Each call with a thumbnail makes a new instance at the anchor's position and parents
			// it there.
			_itemIcon = Instantiate(item.ThumbImagePrefab) as GameObject; 
			_itemIcon.transform.position = _iconPosition.transform.position;
			_itemIcon.transform.parent = _iconPosition.transform;
		}
		else
		{
			_itemIcon = null;
		}

		// Item types outside these four leave the stat labels and arrows as they were.
		switch( ItemData.GetItemType(item) )
		{
			case ItemData.ItemType.Equippable:
				HandleItemEquippable((ItemEquippable)item);
				break;
			case ItemData.ItemType.StatsModifier:
				HandleItemTomes((ItemStatsModifier)item);
				break;
			case ItemData.ItemType.Potion:
				HandleItemPotion((ItemPotion)item);
				break;
			case ItemData.ItemType.Currency:
				HandleItemBank((ItemCurrency)item);
				break;
		}
	}

	/// <summary>
	/// The shown number is the item's raw stat times the matching profile proportion, but the
	/// arrows compare raw stats: a weapon with Attack 12 against an equipped 10 and a proportion of
	/// 2 shows "24" in the up colour with the down arrow hidden. The slot must hold an equipped
	/// item of the same type for the cast; other equip types leave both values at 0, so both arrows
	/// are hidden and the labels are empty.
	/// </summary>
	private void HandleItemEquippable(ItemEquippable equippable)
	{
		string statName = string.Empty;
		string statNumber = string.Empty;

		int currentGear = 0;
		int thisGear = 0;

		ItemEquippable.EquipType type = ItemEquippable.GetEquipType(equippable);

		switch(type)
		{
			case ItemEquippable.EquipType.Armor:
				statName = _statHp;
				statNumber = ((( ItemArmor )equippable).HitPoints * _playerProfile.StatsProportion.Hp).ToString();
				thisGear = ((ItemArmor)equippable).HitPoints;
				currentGear = ((ItemArmor)_playerProfile.GetItemEquipped(type)).HitPoints;
				break;
		
			case ItemEquippable.EquipType.Helmet:
				statName = _statHp;
				statNumber = ((( ItemHelmet )equippable).HitPoints * _playerProfile.StatsProportion.Hp).ToString();
				thisGear = ((ItemHelmet)equippable).HitPoints;
				currentGear = ((ItemHelmet)_playerProfile.GetItemEquipped(type)).HitPoints;
				break;

			case ItemEquippable.EquipType.Weapon:
				statName = _statAttack;
				statNumber = ((( ItemWeapon )equippable).Attack * _playerProfile.StatsProportion.AttackPower).ToString();
				thisGear = ((ItemWeapon)equippable).Attack;
				currentGear = ((ItemWeapon)_playerProfile.GetItemEquipped(type)).Attack;
				break;
			
			case ItemEquippable.EquipType.Shield:
				statName = _statStamina;
				statNumber = ((( ItemShield )equippable).Stamina * _playerProfile.StatsProportion.Stamina).ToString();
				thisGear = (( ItemShield )equippable).Stamina;
				currentGear = ((ItemShield)_playerProfile.GetItemEquipped(type)).Stamina;
				break;
		}

		SpriteText statNameText = _itemStatName.GetComponent<SpriteText>();
		SpriteText statNumberText = _itemStatNumber.GetComponent<SpriteText>();

		// Equal stats hide both arrows and keep the default colour.
		if(thisGear == currentGear)
		{
			_arrowUp.SetActiveRecursively(false);
			_arrowDown.SetActiveRecursively(false);
		}
		else if(thisGear > currentGear)
		{
			statNumberText.Color = _statUpColor;
			_arrowDown.SetActiveRecursively(false);
		}
		else
		{
			statNumberText.Color = _statDownColor;
			_arrowUp.SetActiveRecursively(false);
		}

		statNameText.Text = statName;
		statNumberText.Text = statNumber;
	}

	/// <summary>
	/// The stat text is filled and coloured, but the stat name, number and both arrows are then
	/// deactivated, so a potion card shows only its name and icon.
	/// </summary>
	private void HandleItemPotion(ItemPotion potion)
	{

		string statName = string.Empty;
		string statNumber = string.Empty;

		switch(potion.Type)
		{
			case PlayerPotionSystem.PotionTypes.Health:
				statName = _statHp;
				statNumber = potion.HitPointsFactor.ToString();
				break;
		
			case PlayerPotionSystem.PotionTypes.StaminaBuff:
				statName = _statStamina;
				statNumber = potion.StaminaFactor.ToString();
				break;

			case PlayerPotionSystem.PotionTypes.AttackPowerBuff:
				statName = _statAttack;
				statNumber = potion.Attack.ToString();
				break;
		}

		SpriteText statNameText = _itemStatName.GetComponent<SpriteText>();
		SpriteText statNumberText = _itemStatNumber.GetComponent<SpriteText>();

		statNameText.Text = statName;
		statNumberText.Text = statNumber;
		statNumberText.Color = _statUpColor;

		_itemStatNumber.SetActiveRecursively(false);
		_itemStatName.SetActiveRecursively(false);
		_arrowDown.SetActiveRecursively(false);
		_arrowUp.SetActiveRecursively(false);
	}

	/// <summary>
	/// A respec tome hides the up arrow and leaves both stat labels empty; any other tome shows the
	/// first positive stat among attack, stamina and hit points, else its skill points, keeping the
	/// up arrow. The down arrow is hidden for every tome.
	/// </summary>
	private void HandleItemTomes(ItemStatsModifier scroll)
	{
		string statName = string.Empty;
		string statNumber = string.Empty;

		if(scroll.RespecPoints)
		{
			_arrowUp.SetActiveRecursively(false);
		}
		else
		{
			if(scroll.Attack > 0)
			{
				statName = _statAttack;
				statNumber = scroll.Attack.ToString();
			}
			else if(scroll.Stamina > 0)
			{
				statName = _statStamina;
				statNumber = scroll.Stamina.ToString();
			}
			else if(scroll.HitPoints > 0)
			{
				statName = _statHp;
				statNumber = scroll.HitPoints.ToString();
			}
			else
			{
				statName = _statSkill;
				statNumber = scroll.SkillPoints.ToString();
			}
		}

		SpriteText statNameText = _itemStatName.GetComponent<SpriteText>();
		SpriteText statNumberText = _itemStatNumber.GetComponent<SpriteText>();
		
		statNameText.Text = statName;
		statNumberText.Text = statNumber;
		statNumberText.Color = _statUpColor;
		
		_arrowDown.SetActiveRecursively(false);
	}

	/// <summary>
	/// Currency packs show no stat: both labels are emptied and both arrows hidden.
	/// </summary>
	private void HandleItemBank(ItemCurrency pack)
	{
		string statName = string.Empty;
		string statNumber = string.Empty;

		SpriteText statNameText = _itemStatName.GetComponent<SpriteText>();
		SpriteText statNumberText = _itemStatNumber.GetComponent<SpriteText>();
		
		statNameText.Text = statName;
		statNumberText.Text = statNumber;

		_arrowUp.SetActiveRecursively(false);
		_arrowDown.SetActiveRecursively(false);
	}
}
