/*
 * Turns game happenings into analytics events. Each public method fixes an event name and a list
 * of alternating key/value arguments, and Log turns every value into invariant-culture text in a
 * fresh dictionary. LogEventWithParameters then passes that dictionary to FlurryAgent. The single
 * instance is made on first use of Instance and keeps no state, so the methods can be called in
 * any order. Several methods share one event name and differ only in their parameter values, as
 * PLAYER_DEFENCE, CONSUME_ITEM and TUTORIAL do.
 */
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// The game's analytics facade: each call names one happening, packs its details as text
/// parameters and hands them to the analytics agent. Combat handlers are subscribed straight to
/// the controllers' events, so their parameter lists follow those events.
/// </summary>
public class FlurryManager
{
	#region Singleton
	private static FlurryManager _instance;

	public static FlurryManager Instance
	{
		get
		{
			// Built on the first read of Instance; the object carries no fields, so every call
			// depends only on its own arguments.
			if(_instance == null)
			{
				_instance = new FlurryManager();
			}
			return _instance;
		}
	}
	#endregion

	#region Logging
	/// <summary>
	/// The only way to log a timed event, since Log always passes false; a timed event must call
	/// this directly.
	/// </summary>
	public void LogEventWithParameters(string eventName, Dictionary<string, string> parameters, bool timed)
	{
		FlurryAgent.LogEvent(eventName, parameters, timed);
	}

	/// <summary>
	/// Logs an untimed event; keysAndValues alternate key, value.
	/// </summary>
	private void Log(string eventName, params object[] keysAndValues)
	{
		Dictionary<string, string> parameters = new Dictionary<string, string>();
		// Steps through the arguments in pairs and stops when fewer than two remain, so an odd
		// trailing key is dropped: ("a", 1, "b") gives just a = "1".
		for(int i = 0; i + 1 < keysAndValues.Length; i += 2)
		{
			// Keys must be strings, or the cast throws InvalidCastException, and a repeated key
			// overwrites the earlier value. Invariant culture keeps the text the same on every
			// device: 1.5f gives "1.5" even where a comma is the decimal mark, bools give "True"
			// or "False", enums give their member name and null gives an empty string.
			parameters[(string)keysAndValues[i]] = System.Convert.ToString(keysAndValues[i + 1], CultureInfo.InvariantCulture);
		}
		LogEventWithParameters(eventName, parameters, false);
	}
	#endregion

	#region Store and purchases
	/// <summary>
	/// A buy that found no entry (no pack to suggest) logs an empty item.
	/// </summary>
	private static string ItemId(StoreData storeData)
	{
		return storeData != null ? storeData.Id : "";
	}

	public void BuyProcessCompleted(StoreData storeData, BuyHelper.BuyResult result, BuyHelper.ScreenID screen)
	{
		Log("BUY_PROCESS_COMPLETED", "item", ItemId(storeData), "result", result, "screen", screen);
	}

	public void BuyFailed(StoreData storeData, BuyHelper.BuyResult result, BuyHelper.ScreenID screen)
	{
		Log("BUY_FAILED", "item", ItemId(storeData), "result", result, "screen", screen);
	}

	public void BuyIapFailedError(string error)
	{
		Log("BUY_IAP_FAILED", "error", error);
	}

	public void BuyStartSuggestionMode()
	{
		Log("BUY_SUGGESTION_MODE");
	}

	public void OpenIAPBuyPopup(StoreData storeData, string price)
	{
		Log("OPEN_IAP_BUY_POPUP", "item", ItemId(storeData), "price", price);
	}

	public void GiftAvailable(string gift)
	{
		Log("GIFT_AVAILABLE", "gift", gift);
	}

	public void GiftRedeemed(string gift)
	{
		Log("GIFT_REDEEMED", "gift", gift);
	}

	public void GiftStoreCategoryEvent(bool hasGifts)
	{
		Log("GIFT_STORE_CATEGORY", "hasGifts", hasGifts);
	}

	public void StoreChangeCurrentCategoryName(string name)
	{
		Log("STORE_CATEGORY", "name", name);
	}

	/// <summary>
	/// The equipped slot may be empty, which is logged as "none".
	/// </summary>
	public void StoreItemCompare(ItemData equipped, StoreData store)
	{
		// store must not be null, because its Id is read unconditionally; only equipped has the
		// "none" fallback.
		Log("STORE_ITEM_COMPARE", "equipped", equipped != null ? equipped.Id : "none", "item", store.Id);
	}

	public void StoreOfferBannerClick(string where, string what)
	{
		Log("STORE_OFFER_BANNER_CLICK", "where", where, "what", what);
	}

	public void PlayHavenMoreGames(string action, string flow)
	{
		Log("PLAYHAVEN_MORE_GAMES", "action", action, "flow", flow);
	}

	public void PlayHavenPopup(string action, string flow)
	{
		Log("PLAYHAVEN_POPUP", "action", action, "flow", flow);
	}
	#endregion

	#region Potions
	public void ConsumeItemHealthPotion()
	{
		// CONSUME_ITEM and PLAYER_POTION name the potions with the same three strings, so the two
		// events can be matched on the potion value.
		Log("CONSUME_ITEM", "potion", "Health");
	}

	public void ConsumeItemStaminaPotion()
	{
		Log("CONSUME_ITEM", "potion", "Stamina");
	}

	public void ConsumeItemAttackPotion()
	{
		Log("CONSUME_ITEM", "potion", "AttackPower");
	}
	#endregion

	#region Progression
	public void GameLevelUp(int softCurrency, int hardCurrency, int statPoints)
	{
		Log("GAME_LEVEL_UP", "softCurrency", softCurrency, "hardCurrency", hardCurrency, "statPoints", statPoints);
	}

	public void PlayerLevelUp(int totalStats, int health, int attack, int stamina)
	{
		Log("PLAYER_LEVEL_UP", "totalStats", totalStats, "health", health, "attack", attack, "stamina", stamina);
	}

	public void GameSkillPoint(int health, int attack, int stamina, int gearHealth, int gearAttack, int gearStamina)
	{
		Log("GAME_SKILL_POINT", "health", health, "attack", attack, "stamina", stamina,
			"gearHealth", gearHealth, "gearAttack", gearAttack, "gearStamina", gearStamina);
	}

	public void CombatEndReward(int xp, int softCurrency, bool victory, bool invictus)
	{
		Log("COMBAT_END_REWARD", "xp", xp, "softCurrency", softCurrency, "victory", victory, "invictus", invictus);
	}

	public void TournamentEndReward(TournamentData tournament, int xp, int softCurrency, bool invictus)
	{
		// tournament must not be null; the event identifies it by its name.
		Log("TOURNAMENT_END_REWARD", "tournament", tournament.name, "xp", xp, "softCurrency", softCurrency, "invictus", invictus);
	}

	public void TournamentReplayEndReward(TournamentData tournament, int xp, int softCurrency, bool wasInvictus, bool invictus)
	{
		Log("TOURNAMENT_REPLAY_END_REWARD", "tournament", tournament.name, "xp", xp, "softCurrency", softCurrency,
			"wasInvictus", wasInvictus, "invictus", invictus);
	}
	#endregion

	#region Combat
	public void StartCombat()
	{
		Log("COMBAT_START");
	}

	public void EndCombat(bool victory, bool invictus, bool quitTournament)
	{
		Log("COMBAT_END", "victory", victory, "invictus", invictus, "quitTournament", quitTournament);
	}

	public void PlayerVictory(PlayerVictoryStageData data)
	{
		// data is not read, so the event carries no parameters; PlayerLost below does the same.
		Log("PLAYER_VICTORY");
	}

	public void PlayerLost(PlayerLostStageData data)
	{
		Log("PLAYER_LOST");
	}

	public void PlayerSkipCutscene()
	{
		Log("PLAYER_SKIP_CUTSCENE");
	}

	public void PlayerRegularAttack(float damage, bool critical)
	{
		Log("PLAYER_REGULAR_ATTACK", "damage", damage, "critical", critical);
	}

	public void PlayerLastAttack(int size, int hits)
	{
		Log("PLAYER_LAST_ATTACK", "size", size, "hits", hits);
	}

	public void PlayerSpecialAttack(int level)
	{
		Log("PLAYER_SPECIAL_ATTACK", "level", level);
	}

	public void PlayerScratch()
	{
		Log("PLAYER_SCRATCH");
	}

	public void PlayerAttackMissed()
	{
		Log("PLAYER_ATTACK_MISSED");
	}

	public void PlayerAttackBlocked()
	{
		Log("PLAYER_ATTACK_BLOCKED");
	}

	/// <summary>
	/// amount is only read here, never changed, so any other handler of the same event still sees
	/// the value as it was.
	/// </summary>
	public void PlayerReduceHitPoints(ref float amount)
	{
		Log("PLAYER_REDUCE_HIT_POINTS", "amount", amount);
	}

	public void PlayerRegularBlockSuccessful()
	{
		// All twelve defence outcomes share PLAYER_DEFENCE and differ only in move (Block, Dodge,
		// Parry), attack (Regular, Last) and success, so reports split them by parameter, not by
		// event name.
		Log("PLAYER_DEFENCE", "move", "Block", "attack", "Regular", "success", true);
	}

	public void PlayerRegularBlockFailed()
	{
		Log("PLAYER_DEFENCE", "move", "Block", "attack", "Regular", "success", false);
	}

	public void PlayerLastAttackBlockSuccessful()
	{
		Log("PLAYER_DEFENCE", "move", "Block", "attack", "Last", "success", true);
	}

	public void PlayerLastAttackBlockFailed()
	{
		Log("PLAYER_DEFENCE", "move", "Block", "attack", "Last", "success", false);
	}

	public void PlayerRegularDodgeSuccessful()
	{
		Log("PLAYER_DEFENCE", "move", "Dodge", "attack", "Regular", "success", true);
	}

	public void PlayerRegularDodgeFailed()
	{
		Log("PLAYER_DEFENCE", "move", "Dodge", "attack", "Regular", "success", false);
	}

	public void PlayerLastAttackDodgeSuccessful()
	{
		Log("PLAYER_DEFENCE", "move", "Dodge", "attack", "Last", "success", true);
	}

	public void PlayerLastAttackDodgeFailed()
	{
		Log("PLAYER_DEFENCE", "move", "Dodge", "attack", "Last", "success", false);
	}

	public void PlayerRegularParrySuccessful()
	{
		Log("PLAYER_DEFENCE", "move", "Parry", "attack", "Regular", "success", true);
	}

	public void PlayerRegularParryFailed()
	{
		Log("PLAYER_DEFENCE", "move", "Parry", "attack", "Regular", "success", false);
	}

	public void PlayerLastAttackParrySuccessful()
	{
		Log("PLAYER_DEFENCE", "move", "Parry", "attack", "Last", "success", true);
	}

	public void PlayerLastAttackParryFailed()
	{
		Log("PLAYER_DEFENCE", "move", "Parry", "attack", "Last", "success", false);
	}

	public void PlayerHealthPotion()
	{
		Log("PLAYER_POTION", "potion", "Health");
	}

	public void PlayerStaminaPotion()
	{
		Log("PLAYER_POTION", "potion", "Stamina");
	}

	public void PlayerAttackPowerPotion()
	{
		Log("PLAYER_POTION", "potion", "AttackPower");
	}
	#endregion

	#region Tutorial
	/// <summary>
	/// Store and Combat1 to Combat5 log only a Start phase, while each numbered step and attack
	/// window logs both a Start and an End.
	/// </summary>
	public void StartTutorialStore() { TutorialStep("Store", "Start"); }
	public void StartTutorialCombat1() { TutorialStep("Combat1", "Start"); }
	public void StartTutorialCombat2() { TutorialStep("Combat2", "Start"); }
	public void StartTutorialCombat3() { TutorialStep("Combat3", "Start"); }
	public void StartTutorialCombat4() { TutorialStep("Combat4", "Start"); }
	public void StartTutorialCombat5() { TutorialStep("Combat5", "Start"); }

	public void StartTutorialCombat1Step1() { TutorialStep("Combat1Step1", "Start"); }
	public void EndTutorialCombat1Step1() { TutorialStep("Combat1Step1", "End"); }
	public void StartTutorialCombat1Step2() { TutorialStep("Combat1Step2", "Start"); }
	public void EndTutorialCombat1Step2() { TutorialStep("Combat1Step2", "End"); }
	public void StartTutorialCombat1Step3() { TutorialStep("Combat1Step3", "Start"); }
	public void EndTutorialCombat1Step3() { TutorialStep("Combat1Step3", "End"); }
	public void StartTutorialCombat1Step3AttackWindow() { TutorialStep("Combat1Step3AttackWindow", "Start"); }
	public void EndTutorialCombat1Step3AttackWindow() { TutorialStep("Combat1Step3AttackWindow", "End"); }
	public void EndTutorialCombat1Steps() { TutorialStep("Combat1Steps", "End"); }

	public void StartTutorialCombat2Step1() { TutorialStep("Combat2Step1", "Start"); }
	public void EndTutorialCombat2Step1() { TutorialStep("Combat2Step1", "End"); }
	public void StartTutorialCombat2Step2() { TutorialStep("Combat2Step2", "Start"); }
	public void EndTutorialCombat2Step2() { TutorialStep("Combat2Step2", "End"); }
	public void StartTutorialCombat2Step3() { TutorialStep("Combat2Step3", "Start"); }
	public void EndTutorialCombat2Step3() { TutorialStep("Combat2Step3", "End"); }
	public void StartTutorialCombat2Step3AttackWindow() { TutorialStep("Combat2Step3AttackWindow", "Start"); }
	public void EndTutorialCombat2Step3AttackWindow() { TutorialStep("Combat2Step3AttackWindow", "End"); }
	public void EndTutorialCombat2Steps() { TutorialStep("Combat2Steps", "End"); }

	/// <summary>
	/// Step names are plain text, so a new tutorial step needs only another one-line wrapper that
	/// calls this.
	/// </summary>
	private void TutorialStep(string step, string phase)
	{
		Log("TUTORIAL", "step", step, "phase", phase);
	}
	#endregion
}
