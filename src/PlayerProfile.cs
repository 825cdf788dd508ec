/*
 * Keeps one player's progress: level and XP, stat points, soft and hard currency, equipped items,
 * subscriptions, tags and per-save flags. XP gains walk the level table and pay level rewards.
 * Stat, equipment and level changes all go through UpdatePlayerStats, which rebuilds the stats in
 * PlayerConfig from initial stats, spent points and worn items. Hard currency goes through GWallet
 * when it is available and through a local counter otherwise. Save writes every field under fixed
 * keys; Load reads them back, loads the inventory, re-equips each slot and then moves any local
 * hard currency into the wallet.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

[Serializable]
public class PlayerProfile
{
	#region const
	/// <summary>
	/// Upper limits on the scaled final value of each stat, checked by the AddPoints methods before
	/// points are accepted.
	/// </summary>
	private const int _hpMax = 40000;
	private const int _attackMax = 1000;
	private const int _staminaMax = 250;
	/// <summary>
	/// Upper limit on the unspent stat-point buffer in AddPointsStatPoints.
	/// </summary>
	private const int _statsMax = 99999;

	//Save/Load
	private const string SAVE_TAG_CURRENT_HP = "CurrentHP";
	private const string SAVE_TAG_CURRENT_XP = "CurrentXP";
	private const string SAVE_TAG_STAT_HP = "StatHP";
	private const string SAVE_TAG_STAT_ATTACK = "StatAttack";
	private const string SAVE_TAG_STAT_STAMINA = "StatStamina";
	private const string SAVE_TAG_CURRENT_SOFT_CURRENCY = "CurrentSoftCurrency";
	private const string SAVE_TAG_LAUNCH_TIME = "LaunchTime";
	private const string SAVE_TAG_CURRENT_HARD_CURRENCY = "CurrentHardCurrency";
	private const string SAVE_TAG_CURRENT_SUBSCRIPTION = "CurrentSubscription";
	private const string SAVE_TAG_STAT_POINTS_BUFFER = "StatPointBuffer";
	private const string SAVE_TAG_CURRENT_LEVEL = "CurrentLevel";
	private const string SAVE_TAG_INVENTORY = "Inventory";
	private const string SAVE_TAG_PLAYER_EQUIPMENT = "PlayerEquipment";
	private const string SAVE_TAG_STAMINA_POTION_USED = "StaminaPotionUsed";
	private const string SAVE_TAG_ATTACK_POTION_USED = "AttackPotionUsed";
	private const string SAVE_TAG_TIMES_DEFEATED_TUTORIAL = "DefeatedTimesTutorial";
	#endregion


	#region Member Variables
	private int _currentLevel = 1;
	private int _currentXp = 0;
	/// <summary>
	/// Points the player has put into each stat, before equipment bonuses and before scaling by the
	/// stats proportion.
	/// </summary>
	private int _spentPointsHP = 0;
	private int _spentPointsAttack = 0;
	private int _spentPointsStamina = 0;
	private int _currentSoftCurrency = 0;
	private int _currentHardCurrency = 0;
	/// <summary>
	/// Unspent stat points: level-ups and AddPointsStatPoints add to it, and RespecStatPoints
	/// refunds all spent points into it.
	/// </summary>
	private int _statPointsBuffer = 0;
	/// <summary>
	/// Counter in the range 0 to 6, advanced by Launching.
	/// </summary>
	private int _launchTime = 0;
	/// <summary>
	/// Slot 0 holds the ".gold" id and slot 1 the ".silver" id; an empty string means that tier is
	/// not active.
	/// </summary>
	private string[] _currentSubscription = new []{string.Empty, string.Empty};

	private bool _attackPotionUsed = false;
	private bool _staminaPotionUsed = false;

	private int _timesDefeatedOnTutorial = 0;
	
	private LevelTable _levelTable = null;
	private DefaultItemsTable _defaultItemsTable = null;
	private PlayerStatsProportion _statsProportion;
	private PlayerConfig.PlayerStats _initialStats;
	private FansBonusTable _fansBonusTable;

	private PlayerConfig _playerConfig;
	private PlayerInventory _playerInventory = null;
	private PlayerEquipment _playerEquipment = new PlayerEquipment();
	/// <summary>
	/// Reference counts per tag: a tag is present while its count is above zero.
	/// </summary>
	private Dictionary<string, int> _tags = new Dictionary<string, int>();

	private TimedEventManager _timedEventManager;
	#endregion

	#region GalaxyWallet
	/// <summary>
	/// Last wallet balance seen by gwalletIsChanged, used only to detect a change between polls.
	/// </summary>
	private int _currentHardCurrency4Gwallet = 0;
#endregion


	#region Callbacks
	public Action<Level> OnLevelUp;
	#endregion

	#region Constructor
	public PlayerProfile(string name, LevelTable levelTable, DefaultItemsTable itemsTable, PlayerStatsTable playerStatsTable,  FansBonusTable fansBonusTable, TimedEventManager timedEventManager)
	{
		_levelTable = levelTable;
		_defaultItemsTable = itemsTable;

		_statsProportion = playerStatsTable.StatsProportion;
		_initialStats = playerStatsTable.InitialStats;
		
		_fansBonusTable = fansBonusTable;
		
		_timedEventManager = timedEventManager;

		_playerConfig = new PlayerConfig();
		
		_playerInventory = new PlayerInventory();
	}
	#endregion

	#region Public Properties
	public PlayerConfig PlayerConfig
	{
		get { return _playerConfig; }
		set { _playerConfig = value; } 
	}
	
	public int CurrentSoftCurrency
	{
		get { return _currentSoftCurrency; }
	}

	public int LaunchTime
	{
		get { return _launchTime; }
	}
	/// <summary>
	/// Wraps from 6 back to 0, so seven calls bring the counter back to where it started.
	/// </summary>
	public void Launching()
	{
		_launchTime = (_launchTime + 1) % 7;
	}

	/// <summary>
	/// Moves a positive local hard-currency balance into the wallet as one credit, then zeroes the
	/// local balance so it is not counted twice. Nothing changes while the wallet is unavailable.
	/// </summary>
	public void transfer()
	{
		if (_currentHardCurrency > 0 && GWallet.Available())
		{
			Debug.Log("Transfering initial currency to gWallet:" + _currentHardCurrency);
			AddHardCurrency(_currentHardCurrency, "Pre-existing balance added to gWallet",
				"CREDIT_BALANCE_CARRIED_FORWARD");
			_currentHardCurrency = 0;
		}
	}

	/// <summary>
	/// Polls the wallet balance and caches it. Returns true only when it differs from the value
	/// cached on the previous call.
	/// </summary>
	public bool gwalletIsChanged()
	{
		int balance = 0;
		GWallet.GetBalance(out balance);
		if (balance == _currentHardCurrency4Gwallet)
			return false;
		_currentHardCurrency4Gwallet = balance;
		return true;
	}

	public int CurrentHardCurrency
	{
		get { return _currentHardCurrency; }
	}
	public int CurrentLevel
	{
		get { return _currentLevel; }
	}
	public int CurrentXp
	{
		get { return _currentXp; }
	}
	public int StatPointsBuffer
	{
		get { return _statPointsBuffer; }
		set { _statPointsBuffer = value; }
	}
	public LevelTable LevelsInfo
	{
		get { return _levelTable; }
	}
	public PlayerInventory PlayerInventory
	{
		get { return _playerInventory; }
	}

	public PlayerEquipment PlayerEquipment
	{
		get { return _playerEquipment; }
	}

	public Dictionary<string, int> Tags
	{
		get { return _tags; }
	}

	public PlayerStatsProportion StatsProportion
	{
		get { return _statsProportion; }
	}
	
	public bool AttackPotionUsed
	{
		get { return _attackPotionUsed; }
		set { _attackPotionUsed = value; }
	}
	
	public bool StaminaPotionUsed
	{
		get { return _staminaPotionUsed; }
		set { _staminaPotionUsed = value; }
	}
	
	public int TimesDefeatedOnTutorial
	{
		get { return _timesDefeatedOnTutorial; }
		set { _timesDefeatedOnTutorial = value; }
	}

	#endregion

	#region Getters from TimedEventManager
	public float GetXpMultiplier()
	{
		return _timedEventManager.GetValidXpMultiplier();
	}
	
	public float GetScMultiplier()
	{
		return _timedEventManager.GetValidScMultiplier();
	}
	
	public float GetHcMultiplier()
	{
		return _timedEventManager.GetValidHcMultiplier();
	}
	
	public float GetStatsMultiplier()
	{
		return _timedEventManager.GetValidSkillMultiplier();
	}
	
	public List<TimedItemVisibility> GetItemVisibilityList()
	{
		return _timedEventManager.GetValidItemVisibility();
	}
	
	public List<TimedItemGift> GetGiftsList()
	{
		return _timedEventManager.GetValidItemGift();
	}

	#endregion

	
	#region Public Methods
	/// <summary>
	/// Each pass subtracts the XP required at the current level. While the remainder stays
	/// non-negative the level goes up and that new level's hard currency and stat points are
	/// granted, scaled by the timed multipliers, and HP is refilled to BaseHp. When the remainder
	/// goes negative, adding back the last requirement leaves the leftover XP. Example: level 1, 50
	/// XP, gain 100, Table[1] needs 120, Table[2] needs 200: 150-120=30 so level 2; 30-200=-170
	/// ends the loop; XP becomes -170+200=30.
	/// </summary>
	public void AddXP(int xp)
	{
		int max = _levelTable.Table.Length - 1;
		int tempXp = _currentXp + xp;
		int reqXP = 0;
		while (tempXp >= 0)
		{
			reqXP = _levelTable.Table[_currentLevel].RequiredXP;
			tempXp = tempXp - reqXP;
			if (tempXp >= 0)
			{
				_currentLevel++;
				// The level is capped at the last table index, and leveling stops there.
				if (_currentLevel > max)
				{
					tempXp = 0;
					_currentLevel = max;
					break;
				}
				
				// The cast to int truncates the scaled reward; for example, 5 hard currency with a
				// 1.5 multiplier gives 7.
				AddHardCurrency((int)(_levelTable.Table[_currentLevel].LevelReward.HardCurrency * GetHcMultiplier()), 
					"Level " + _currentLevel + " Reward");
				
				_statPointsBuffer += (int)(_levelTable.Table[_currentLevel].AdditionalStatPoints * GetStatsMultiplier());
				
				_playerConfig.Stats.Hp = _playerConfig.Stats.BaseHp;
				
				AchievementsManager.Instance.LevelUp();
			}
		}
		
		_currentXp = tempXp + reqXP;
	}

	/// <summary>
	/// When the wallet is available and the amount is non-zero, the change goes to the wallet: a
	/// change that would take the balance below zero is dropped, credits use AddCurrency and debits
	/// use SubtractCurrency with the amount negated. A null type falls back to the purchase or cost
	/// transaction string. In every other case the local counter is changed.
	/// </summary>
	public void AddHardCurrency(int hardCurrency, string desc, string type)
	{
		if (hardCurrency != 0 && GWallet.Available())
		{
			int currentValue = 0;
			GWallet.GetBalance(out currentValue);
			if (hardCurrency + currentValue < 0)
				return;
			if (hardCurrency >= 0)
				GWallet.AddCurrency((uint) hardCurrency, desc,
					type == null ? Currencies.getTypeString(Currencies.TransactionTypes.PURCHASE) : type,
					out currentValue);
			else
				GWallet.SubtractCurrency((uint) (-hardCurrency), desc,
					type == null ? Currencies.getTypeString(Currencies.TransactionTypes.COST) : type,
					out currentValue);
		}
		else
		{
			AddHardCurrency(hardCurrency);
		}
	}

	public void AddHardCurrency(int hardCurrency, string desc)
	{
		AddHardCurrency(hardCurrency, desc, null);
	}

	/// <summary>
	/// The local balance never goes negative: a change that would make it negative is ignored as a
	/// whole, not clamped.
	/// </summary>
	public void AddHardCurrency(int hardCurrency)
	{
		if (_currentHardCurrency + hardCurrency < 0)
		{
			return;
		}
		_currentHardCurrency = _currentHardCurrency + hardCurrency;
	}
		
	public void AddSoftCurrency(int softCurrency)
	{
		if (_currentSoftCurrency + softCurrency < 0)
		{
			return;
		}
		_currentSoftCurrency = _currentSoftCurrency + softCurrency;
	}
		
	/// <summary>
	/// Checks the scaled result of initial base HP plus all spent points against the cap. It does
	/// not count equipment and does not take anything from the buffer. Example: spent 10, adding 5,
	/// base 100, proportion 10 gives (10+5+100)*10 = 1150, which is within 40000, so the points are
	/// kept and stats rebuilt.
	/// </summary>
	public bool AddPointsHP(int hp)
	{
		int newHp = (_spentPointsHP + hp + (int)_initialStats.BaseHp) * StatsProportion.Hp;
		
		if (newHp <= _hpMax)
		{
			_spentPointsHP = _spentPointsHP + hp;
			UpdatePlayerStats();
			return true;
		}
		
		return false;
	}
	
	public bool AddPointsAttack(int attack)
	{
		int newAttack = (_spentPointsAttack + attack + (int)_initialStats.BaseAttackPower) * StatsProportion.AttackPower;
		
		if (newAttack <= _attackMax)
		{
			_spentPointsAttack = _spentPointsAttack + attack;
			UpdatePlayerStats();
			return true;
		}
		
		return false;
	}
	
	public bool AddPointsStamina(int stamina)
	{
		int newStamina = (_spentPointsStamina + stamina + (int)_initialStats.BaseStamina) * StatsProportion.Stamina;
		
		if (newStamina <= _staminaMax)
		{
			_spentPointsStamina = _spentPointsStamina + stamina;
			UpdatePlayerStats();
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// The buffer is only checked against its upper cap, so a negative argument is accepted.
	/// </summary>
	public bool AddPointsStatPoints(int statPoints)
	{
		int newBuffer = _statPointsBuffer + statPoints;
		
		if (newBuffer <= _statsMax)
		{
			_statPointsBuffer = _statPointsBuffer + statPoints;
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Moves every spent point back into the buffer and rebuilds stats, so the stats fall back to
	/// initial values plus equipment.
	/// </summary>
	public void RespecStatPoints()
	{
		_statPointsBuffer = _statPointsBuffer + _spentPointsHP;
		_spentPointsHP = 0;
		
		_statPointsBuffer = _statPointsBuffer + _spentPointsAttack;
		_spentPointsAttack = 0;
		
		_statPointsBuffer = _statPointsBuffer + _spentPointsStamina;
		_spentPointsStamina = 0;
		
		UpdatePlayerStats();
	}

	/// <summary>
	/// Adds the four equipped items' scores to the raw stat sum: initial base values plus spent
	/// points, with no stats proportion and no equipment bonuses.
	/// </summary>
	public float GetScore()
	{
		float score = 0;
		//Equipment Score
		score += _playerEquipment.Armor.GetScore();
		score += _playerEquipment.Helmet.GetScore();
		score += _playerEquipment.Shield.GetScore();
		score += _playerEquipment.Weapon.GetScore();
		
		//Stats Score
		float statsScore = 0;
		statsScore += _initialStats.BaseHp + _spentPointsHP;
		statsScore += _initialStats.BaseAttackPower + _spentPointsAttack;
		statsScore += _initialStats.BaseStamina + _spentPointsStamina;
		
		score += statsScore;
		
		return score;
	}
	
	/// <summary>
	/// Sums the first N rows of the fans bonus table, where N is the friends count capped at the
	/// table length. Example: 3 friends and 5 rows add rows 0, 1 and 2. With no friends the bonus
	/// stays at its defaults.
	/// </summary>
	public FansBonus GetFansBonus()
	{
		FansBonus bonus = new FansBonus();
		
		if (GameCenterControl.Instance.GameFriendsCount >= 1)
		{
			int count = Math.Min(GameCenterControl.Instance.GameFriendsCount, _fansBonusTable.Table.Length);
			for (int i=0; i<count; i++)
			{
				bonus.BonusXp += _fansBonusTable.Table[i].BonusXp;
				bonus.BonusSc += _fansBonusTable.Table[i].BonusSc;
			}
		}
		
		return bonus;
	}
	
	private void ResetPlayerStats()
	{
		_playerConfig.Stats.Hp = 0;
		_playerConfig.Stats.BaseHp = 0;
		_playerConfig.Stats.AttackPower = 0;
		_playerConfig.Stats.BaseAttackPower = 0;
		_playerConfig.Stats.Stamina = 0;
		_playerConfig.Stats.BaseStamina = 0;
		_playerConfig.Stats.CriticalAttackChanceFactor = 0;
		_playerConfig.Stats.XpBonusFactor = 0;
		_playerConfig.Stats.SoftCurrencyBonusFactor = 0;
	}

	/// <summary>
	/// Rebuilds every stat from zero in a fixed order: initial stats, then spent points, then
	/// equipment, then scaling by the stats proportion. The XP, soft-currency and critical factors
	/// are not scaled. Example: base HP 100, spent 10, armor 20, helmet 5, proportion 10 gives
	/// BaseHp 1350.
	/// </summary>
	public void UpdatePlayerStats()
	{
		bool newPlayerStats = true;
		float hpPercentage = 1;
		// A BaseHp of zero is treated as stats built for the first time. Otherwise the HP ratio is
		// kept so a stat change does not heal or hurt the player.
		if (_playerConfig.Stats.BaseHp > 0)
		{
			hpPercentage = _playerConfig.Stats.Hp / _playerConfig.Stats.BaseHp;
			newPlayerStats = false;
		}
		
		// Resetting first keeps repeated calls from piling bonuses on top of each other.
		ResetPlayerStats();
		
		_playerConfig.Stats.BaseHp += _initialStats.BaseHp;
		_playerConfig.Stats.BaseAttackPower += _initialStats.BaseAttackPower;
		_playerConfig.Stats.BaseStamina += _initialStats.BaseStamina;
		_playerConfig.Stats.CriticalAttackChanceFactor += _initialStats.CriticalAttackChanceFactor;
		_playerConfig.Stats.XpBonusFactor += _initialStats.XpBonusFactor;
		_playerConfig.Stats.SoftCurrencyBonusFactor += _initialStats.SoftCurrencyBonusFactor;

		//Stats
		_playerConfig.Stats.BaseHp += _spentPointsHP;
		_playerConfig.Stats.BaseAttackPower += _spentPointsAttack;
		_playerConfig.Stats.BaseStamina += _spentPointsStamina;
		
		//Equipment
		if (_playerEquipment != null)
		{
			if (_playerEquipment.Armor != null)
			{
				ItemArmor armor = _playerEquipment.Armor;
				
				//Apply Factors
				_playerConfig.Stats.BaseHp += armor.HitPoints;
			}
			
			if (_playerEquipment.Helmet != null)
			{
				ItemHelmet helmet = _playerEquipment.Helmet;
				
				//Apply Factors
				_playerConfig.Stats.BaseHp += helmet.HitPoints;				
				_playerConfig.Stats.XpBonusFactor += helmet.XpFactor;
				_playerConfig.Stats.SoftCurrencyBonusFactor += helmet.SoftCurrencyFactor;
			}
			
			if (_playerEquipment.Shield != null)
			{
				ItemShield shield = _playerEquipment.Shield;
				
				//Apply Factors
				_playerConfig.Stats.BaseStamina += shield.Stamina;
			}
			
			if (_playerEquipment.Weapon != null)
			{
				ItemWeapon weapon = _playerEquipment.Weapon;
				
				//Apply Factors
				_playerConfig.Stats.BaseAttackPower += weapon.Attack;
				_playerConfig.Stats.CriticalAttackChanceFactor += weapon.CriticalAttackChanceFactor;
			}
			
		}
				
		//Stat proportion
		_playerConfig.Stats.BaseHp *= _statsProportion.Hp;
		_playerConfig.Stats.BaseAttackPower *= _statsProportion.AttackPower;
		_playerConfig.Stats.BaseStamina *= _statsProportion.Stamina;

		//Set current HP
		if (newPlayerStats)
		{
			_playerConfig.Stats.Hp = _playerConfig.Stats.StartingHp;
		}
		else if (hpPercentage == 1)
		{
			_playerConfig.Stats.Hp = _playerConfig.Stats.BaseHp;
			_playerConfig.Stats.StartingHp = _playerConfig.Stats.Hp;
		}
		else
		{
			_playerConfig.Stats.Hp = Mathf.Round((_playerConfig.Stats.BaseHp * hpPercentage));
			_playerConfig.Stats.StartingHp = _playerConfig.Stats.Hp;
		}
		
		//The current Stats will change over time
		_playerConfig.Stats.AttackPower = _playerConfig.Stats.BaseAttackPower;
		_playerConfig.Stats.Stamina = _playerConfig.Stats.BaseStamina;
	}

	/// <summary>
	/// Only equippable items can match. A match means the same Id as the item in the slot for that
	/// item's equip type.
	/// </summary>
	public bool IsEquipped(ItemData item)
	{
		if (ItemData.GetItemType(item) == ItemData.ItemType.Equippable)
		{
			ItemEquippable itemEquippable = (ItemEquippable)item;
			
			switch (ItemEquippable.GetEquipType(itemEquippable))
			{
			case ItemEquippable.EquipType.Armor:
				if (PlayerEquipment.Armor.Id == itemEquippable.Id)
				{
					return true;
				}
				break;
			case ItemEquippable.EquipType.Helmet:
				if (PlayerEquipment.Helmet.Id == itemEquippable.Id)
				{
					return true;
				}
				break;
			case ItemEquippable.EquipType.Weapon:
				if (PlayerEquipment.Weapon.Id == itemEquippable.Id)
				{
					return true;
				}
				break;
			case ItemEquippable.EquipType.Shield:
				if (PlayerEquipment.Shield.Id == itemEquippable.Id)
				{
					return true;
				}
				break;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns null for any equip type other than the four slots.
	/// </summary>
	public ItemEquippable GetItemEquipped(ItemEquippable.EquipType type)
	{
		ItemEquippable itemEquipped = null;
		if (type == ItemEquippable.EquipType.Armor)
		{
			itemEquipped = _playerEquipment.Armor;
		}
		
		if (type == ItemEquippable.EquipType.Helmet)
		{
			itemEquipped = _playerEquipment.Helmet;
		}
		
		if (type == ItemEquippable.EquipType.Shield)
		{
			itemEquipped = _playerEquipment.Shield;
		}
		
		if (type == ItemEquippable.EquipType.Weapon)
		{
			itemEquipped = _playerEquipment.Weapon;
		}
		
		return itemEquipped;
	}

	/// <summary>
	/// Counts the player as a subscriber when GWallet.isSubscriber returns 0.
	/// </summary>
	public bool IsSubscriber()
	{
		return GWallet.isSubscriber()==0;
	}

	public void UnSubscribe()
	{
		_currentSubscription[0] = string.Empty;
		_currentSubscription[1] = string.Empty;
	}

	public bool HasSubscribed(String id)
	{
		return _currentSubscription[0] == id || _currentSubscription[1] == id;
	}

	/// <summary>
	/// Only ".gold" and ".silver" are stored, each in its own slot. Any other id is ignored, and
	/// subscribing again to the same tier overwrites its slot.
	/// </summary>
	public void Subscribe(String sid)
	{
		if (sid == ".silver")
		{
			_currentSubscription[1] = sid;
		}
		else if (sid == ".gold")
		{
			_currentSubscription[0] = sid;
		}
	}

	/// <summary>
	/// Puts the item in the slot for its equip type, points the matching body part of the visual at
	/// the item's asset path, and rebuilds stats.
	/// </summary>
	public void EquipItem(ItemEquippable item)
	{
		switch (ItemEquippable.GetEquipType(item))
		{
		case ItemEquippable.EquipType.Armor:
			_playerEquipment.Armor = (ItemArmor)item;
			_playerConfig.Visual.ModelBody = item.AssetPath;
			break;
		case ItemEquippable.EquipType.Helmet:
			_playerEquipment.Helmet = (ItemHelmet)item;
			_playerConfig.Visual.ModelHead = item.AssetPath;
			break;
		case ItemEquippable.EquipType.Shield:
			_playerEquipment.Shield = (ItemShield)item;
			_playerConfig.Visual.ModelLeftHand = item.AssetPath;
			break;
		case ItemEquippable.EquipType.Weapon:
			_playerEquipment.Weapon = (ItemWeapon)item;
			_playerConfig.Visual.ModelRightHand = item.AssetPath;
			break;
		}
		
		UpdatePlayerStats();
	}
	
	/// <summary>
	/// Equippables and potions go to the inventory. A stats modifier applies each of its four
	/// additions separately, so one that exceeds its cap is skipped without blocking the others; a
	/// respec flag then refunds all spent points, including the ones just added. Currency rewards
	/// use the item id as the hard-currency description.
	/// </summary>
	public void AddRewardItem(ItemData item)
	{
		switch (ItemData.GetItemType(item))
		{
		case ItemData.ItemType.Equippable:
			AddItem(item);
			break;
		case ItemData.ItemType.Potion:
			AddItem(item);
			break;
		case ItemData.ItemType.StatsModifier:
			ItemStatsModifier statsModifier = (ItemStatsModifier)item;
			AddPointsStamina(statsModifier.Stamina);
			AddPointsHP(statsModifier.HitPoints);
			AddPointsAttack(statsModifier.Attack);
			AddPointsStatPoints(statsModifier.SkillPoints);
			if (statsModifier.RespecPoints)
			{
				RespecStatPoints();
			}
			break;
		case ItemData.ItemType.Currency:
			ItemCurrency currency = (ItemCurrency)item;
			AddSoftCurrency(currency.SoftCurrency);
			AddHardCurrency(currency.HardCurrency, item.Id);
			break;
		}
	}
	
	/// <summary>
	/// Returns the first prize that is either not equippable or not already owned. It returns null
	/// when every prize is an owned equippable or the array is empty.
	/// </summary>
	public ItemData ValidatePrize(ItemData[] prizes)
	{
		for (var i = 0; i < prizes.Length; i++)
		{
			ItemData prize = prizes[i];
			
			if (ItemData.GetItemType(prize) == ItemData.ItemType.Equippable)
			{
				if (_playerInventory.GetItemAmount(prize) == 0)
				{
					return prize;
				}
			}
			else
			{
				return prize;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Increments the tag's count and returns true only when the tag was not present before.
	/// </summary>
	public bool AddTag(string tag)
	{
		int tagCount = 0;
		bool result = !_tags.TryGetValue(tag, out tagCount);
		_tags[tag] = tagCount + 1;
		
		return result;
	}

	/// <summary>
	/// The result reflects only the last tag in the array; an empty array returns false.
	/// </summary>
	public bool AddTags(string[] tags)
	{
		bool result = false;
		foreach (string tag in tags)
		{
			result = AddTag(tag);
		}
		return result;
	}

	public bool RemoveTags(string[] tags)
	{
		bool result = false;
		foreach (string tag in tags)
		{
			result = RemoveTag(tag);
		}
		return result;
	}

	/// <summary>
	/// Returns true only when this call drops the count to zero and removes the tag; a missing tag,
	/// or a count that stays positive, returns false.
	/// </summary>
	public bool RemoveTag(string tag)
	{
		int tagCount = 0;
		if (_tags.TryGetValue(tag, out tagCount))
		{
			tagCount--;
			if (tagCount <= 0)
			{
				_tags.Remove(tag);
				return true;
			}
			_tags[tag] = tagCount;
		}
		return false;
	}

	/// <summary>
	/// A missing tag reads as 0.
	/// </summary>
	public int GetTagValue(string tag)
	{
		int count=0;
		_tags.TryGetValue(tag, out count);
		return count;
	}
	#endregion

	#region Save/Load
	/// <summary>
	/// Writes scalar fields under their keys, the two subscription slots as an array, and the
	/// inventory as a nested object. Equipment is written as four ids in the order armor, helmet,
	/// shield, weapon, with an empty string for an empty slot; Load reads them back by those
	/// positions.
	/// </summary>
	public void Save(SaveObject saveObject, SaveDocument document)
	{	
		saveObject[SAVE_TAG_CURRENT_HP] = _playerConfig.Stats.Hp;
		saveObject[SAVE_TAG_CURRENT_XP] = _currentXp;
		saveObject[SAVE_TAG_STAT_HP] = _spentPointsHP;
		saveObject[SAVE_TAG_STAT_ATTACK] = _spentPointsAttack;
		saveObject[SAVE_TAG_STAT_STAMINA] = _spentPointsStamina;
		saveObject[SAVE_TAG_CURRENT_SOFT_CURRENCY] = _currentSoftCurrency;
		saveObject[SAVE_TAG_LAUNCH_TIME] = _launchTime;
		saveObject[SAVE_TAG_CURRENT_HARD_CURRENCY] = _currentHardCurrency;
		saveObject[SAVE_TAG_CURRENT_LEVEL] = _currentLevel;
		saveObject[SAVE_TAG_STAT_POINTS_BUFFER] = _statPointsBuffer;
		saveObject[SAVE_TAG_STAMINA_POTION_USED] = _staminaPotionUsed;
		saveObject[SAVE_TAG_ATTACK_POTION_USED] = _attackPotionUsed;
		saveObject[SAVE_TAG_TIMES_DEFEATED_TUTORIAL] = _timesDefeatedOnTutorial;

		SaveArray subscriptionArray = new SaveArray();
		foreach (string id in _currentSubscription)
		{
			subscriptionArray.Add(id);
		}
		saveObject[SAVE_TAG_CURRENT_SUBSCRIPTION] = subscriptionArray;

		SaveObject playerInventory = new SaveObject();
		_playerInventory.Save(playerInventory, document);
		saveObject[SAVE_TAG_INVENTORY] = playerInventory;

		SaveArray playerEquipment = new SaveArray();
		if (_playerEquipment.Armor)
		{
			playerEquipment.Add(_playerEquipment.Armor.Id);
		}
		else
		{
			playerEquipment.Add(string.Empty);
		}
		
		if (_playerEquipment.Helmet)
		{
			playerEquipment.Add(_playerEquipment.Helmet.Id);
		}
		else
		{
			playerEquipment.Add(string.Empty);
		}
		
		if (_playerEquipment.Shield)
		{
			playerEquipment.Add(_playerEquipment.Shield.Id);
		}
		else
		{
			playerEquipment.Add(string.Empty);
		}
		
		if (_playerEquipment.Weapon)
		{
			playerEquipment.Add(_playerEquipment.Weapon.Id);
		}
		else
		{
			playerEquipment.Add(string.Empty);
		}
		saveObject[SAVE_TAG_PLAYER_EQUIPMENT] = playerEquipment;
	}

	/// <summary>
	/// Order matters here. The inventory is loaded before the potion counts are read from it. The
	/// saved HP goes into StartingHp so that a rebuild with BaseHp still zero restores it. Each
	/// equipped slot is then resolved by id and equipped, falling back to the default item, and
	/// every EquipItem rebuilds stats.
	/// </summary>
	public void Load(SaveObject saveObject, SaveDocument document)
	{
		_playerConfig.Stats.Hp = (int)saveObject[SAVE_TAG_CURRENT_HP];
		_playerConfig.Stats.StartingHp = (int)saveObject[SAVE_TAG_CURRENT_HP];
		_currentXp = (int)saveObject[SAVE_TAG_CURRENT_XP];
		_spentPointsHP = (int)saveObject[SAVE_TAG_STAT_HP];
		_spentPointsAttack = (int)saveObject[SAVE_TAG_STAT_ATTACK];
		_spentPointsStamina = (int)saveObject[SAVE_TAG_STAT_STAMINA];
		_currentLevel = (int)saveObject[SAVE_TAG_CURRENT_LEVEL];
		_currentSoftCurrency = (int)saveObject[SAVE_TAG_CURRENT_SOFT_CURRENCY];
		_launchTime = (int)saveObject[SAVE_TAG_LAUNCH_TIME];
		_currentHardCurrency = (int)saveObject[SAVE_TAG_CURRENT_HARD_CURRENCY];
		_statPointsBuffer = (int)saveObject[SAVE_TAG_STAT_POINTS_BUFFER];
		_staminaPotionUsed = (bool)saveObject[SAVE_TAG_STAMINA_POTION_USED];
		_attackPotionUsed = (bool)saveObject[SAVE_TAG_ATTACK_POTION_USED];
		_timesDefeatedOnTutorial = (int)saveObject[SAVE_TAG_TIMES_DEFEATED_TUTORIAL];

		SaveArray subscriptionArray =
			(SaveArray) saveObject[SAVE_TAG_CURRENT_SUBSCRIPTION];
		// When the saved value is null, the current subscription slots are left as they are.
		if (subscriptionArray != null)
		{
			_currentSubscription[0]=(string)subscriptionArray[0];
			_currentSubscription[1]=(string)subscriptionArray[1];
		}
		
		_playerInventory.Load(saveObject[SAVE_TAG_INVENTORY] as SaveObject, document);
		
		_playerConfig.ItemHealthPotion = GetItemPotion("HealthPotion");
		_playerConfig.ItemAttackPotion = GetItemPotion("AttackPotion");
		_playerConfig.ItemStaminaPotion = GetItemPotion("StaminaPotion");
		
		SaveArray playerEquipment = (SaveArray)saveObject[SAVE_TAG_PLAYER_EQUIPMENT];
		string armorId = (string)playerEquipment[0];
		string helmetId = (string)playerEquipment[1];
		string shieldId = (string)playerEquipment[2];
		string weaponId = (string)playerEquipment[3];
		
		_playerEquipment.Armor = (ItemArmor)GameManager.Instance.ItemDatabase[armorId];
		_playerEquipment.Helmet = (ItemHelmet)GameManager.Instance.ItemDatabase[helmetId];
		_playerEquipment.Shield = (ItemShield)GameManager.Instance.ItemDatabase[shieldId];
		_playerEquipment.Weapon = (ItemWeapon)GameManager.Instance.ItemDatabase[weaponId];
		
		if (_playerEquipment.Armor)
		{
			EquipItem(_playerEquipment.Armor);
		}
		else
		{
			EquipItem(_defaultItemsTable.Armor);
		}
		
		if (_playerEquipment.Helmet)
		{
			EquipItem(_playerEquipment.Helmet);
		}
		else
		{
			EquipItem(_defaultItemsTable.Helmet);
		}
		
		if (_playerEquipment.Shield)
		{
			EquipItem(_playerEquipment.Shield);
		}
		else
		{
			EquipItem(_defaultItemsTable.Shield);
		}
		
		if (_playerEquipment.Weapon)
		{
			EquipItem(_playerEquipment.Weapon);
		}
		else
		{
			EquipItem(_defaultItemsTable.Weapon);
		}

		// A negative saved soft balance is replaced by the value GameManager supplies, and a
		// negative hard balance by zero, before any local hard currency moves into the wallet.
		if (_currentSoftCurrency < 0)
		{
			_currentSoftCurrency = GameManager.Instance.SoftCurrencyValueToRestore;
		}

		if (_currentHardCurrency < 0)
		{
			_currentHardCurrency = 0;
		}
		
		transfer();
	}
	#endregion
	
	#region Player Inventory
	/// <summary>
	/// Looks the potion up in the item database by id and pairs it with the count the inventory
	/// currently holds.
	/// </summary>
	public ItemInventory GetItemPotion(string potionItemId)
	{
		ItemInventory item = new ItemInventory();
		item.ItemData = (ItemPotion)GameManager.Instance.ItemDatabase[potionItemId];
		item.Amount = _playerInventory.GetItemAmount(item.ItemData);
		return item;
	}

	/// <summary>
	/// Hard currency goes through AddHardCurrency, so a debit larger than the balance is skipped.
	/// Soft currency is subtracted and clamped at zero. Example: 30 soft with a cost of 50 leaves
	/// 0.
	/// </summary>
	public void ApplyCost(Cost cost, string desc)
	{
		AddHardCurrency(-cost.HardCurrency, desc);
		_currentSoftCurrency = _currentSoftCurrency - cost.SoftCurrency;
		if (_currentSoftCurrency < 0)
		{
			_currentSoftCurrency = 0;
		}
	}

	/// <summary>
	/// Refunds both currencies. The soft refund is applied only when the result is not negative.
	/// </summary>
	public void RevertCost(Cost cost, string desc)
	{
		AddHardCurrency(cost.HardCurrency, desc);
		if (_currentSoftCurrency + cost.SoftCurrency >= 0)
		{
			_currentSoftCurrency = _currentSoftCurrency + cost.SoftCurrency;
		}
	}

	/// <summary>
	/// Potions are counted through AddPotion. Other items go straight into the inventory. One-time
	/// consumables are also recorded in the inventory by their store data, and a null item does
	/// nothing.
	/// </summary>
	public void AddItem(StoreData storeData)
	{
		if (storeData.ItemData != null)
		{
			if (ItemData.GetItemType(storeData.ItemData) == ItemData.ItemType.Potion)
			{
				ItemPotion potion = storeData.ItemData as ItemPotion;
				
				AddPotion(potion);
			}
			else
			{
				_playerInventory.AddItem(storeData.ItemData);
			}
			
			if (storeData.OneTimeConsumable)
			{
				_playerInventory.AddItemOneTimeConsumable(storeData);
			}
		}
	}
	
	public void AddItem(ItemData itemData)
	{
		if (itemData != null)
		{
			if (ItemData.GetItemType(itemData) == ItemData.ItemType.Potion)
			{
				ItemPotion potion = itemData as ItemPotion;
				
				AddPotion(potion);
			}
			else
			{
				_playerInventory.AddItem(itemData);
			}
		}
	}
	
	/// <summary>
	/// Adds the potion's amount to the inventory entry for that potion type and to the matching
	/// cached count in PlayerConfig, so both stay in step. Other potion types are ignored.
	/// </summary>
	private void AddPotion(ItemPotion potion)
	{
		if (potion != null)
		{
			switch (potion.Type)
			{
			case PlayerPotionSystem.PotionTypes.AttackPowerBuff:
				_playerInventory.AddItem(GetItemPotion("AttackPotion").ItemData, potion.Amount);
				_playerConfig.ItemAttackPotion.Amount = _playerConfig.ItemAttackPotion.Amount + potion.Amount;
				break;
			case PlayerPotionSystem.PotionTypes.Health:
				_playerInventory.AddItem(GetItemPotion("HealthPotion").ItemData, potion.Amount);
				_playerConfig.ItemHealthPotion.Amount = _playerConfig.ItemHealthPotion.Amount + potion.Amount;
				break;
			case PlayerPotionSystem.PotionTypes.StaminaBuff:
				_playerInventory.AddItem(GetItemPotion("StaminaPotion").ItemData, potion.Amount);
				_playerConfig.ItemStaminaPotion.Amount = _playerConfig.ItemStaminaPotion.Amount + potion.Amount;
				break;
			}
		}
	}
	
	public void RemoveItem(StoreData storeData)
	{
		RemoveItem(storeData, false);
	}

	/// <summary>
	/// Refunds the sell cost first when asked, using the store id as the description, then removes
	/// the item if there is one.
	/// </summary>
	public void RemoveItem(StoreData storeData, bool revertCost)
	{
		if (revertCost)
		{
			RevertCost(storeData.SellCost, storeData.Id);
		}

		if (storeData.ItemData != null)
		{
			_playerInventory.RemoveItem(storeData.ItemData);
		}
	}
	#endregion
}
