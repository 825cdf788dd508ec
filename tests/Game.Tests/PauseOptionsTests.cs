/*
 * Drives the in-fight pause overlay through taps on the combat scene's UI camera. Restart and
 * surrender both end the fight as a loss. The mini-store sells potions into the running fight. The
 * options screen flips settings that SettingsManager keeps across a restart. TapUi finds controls
 * by object name under UICamera, and ToggleOptions chains pause, settings, the toggles, OK and
 * unpause. The constructor turns both notification flags on, so a switch to off can be seen.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The pause menu: restart, surrender and the mini-store (LeagueTests quit the tournament
/// from it); and the options screen it opens (OptionsController), whose toggles SettingsManager keeps.
/// </summary>
public class PauseOptionsTests : FightTestBase
{
	/// <summary>
	/// The overlay's children are reached through this prefix, and the overlay itself by trimming
	/// the slash.
	/// </summary>
	private const string Overlay = "UICamera/PauseOverlay/";

	public PauseOptionsTests()
	{
		CPushNotification.Enabled = true;
		CLocalNotification.Enabled = true;
	}

	/// <summary>
	/// Taps a button of the pause overlay or of the options screen by its name.
	/// </summary>
	private static void TapUi(string button)
	{
		// First throws if no control under UICamera has that name. Two ticks at 30 frames a second
		// let the tap take effect.
		CombatScene.Find("UICamera").GetComponentsInChildren<AutoSpriteControlBase>().First(control => control.name == button).Tap();
		EngineHost.Tick(1f / 30f, 2);
	}

	private static string OptionLabel(string toggle)
	{
		// A toggle's label is the SpriteText whose parent is named after the toggle plus "Image",
		// as in "soundImage" for "sound".
		return CombatScene.Find("UICamera").GetComponentsInChildren<SpriteText>().First(text => text.transform.parent.name == toggle + "Image").Text;
	}

	/// <summary>
	/// Pause, the options, these toggles, OK, and the fight resumed.
	/// </summary>
	private void ToggleOptions(params string[] toggles)
	{
		CombatScene.Tap("buttonPause");
		TapUi("Settings");
		foreach (string toggle in toggles)
		{
			TapUi(toggle);
		}
		TapUi("Ok");
		// The second pause tap resumes the fight, and five frames let it settle.
		CombatScene.Tap("buttonPause");
		EngineHost.Tick(Frame, 5);
	}

	[Fact]
	public void RestartFromThePauseEndsTheFightAsALossAndReplaysIt()
	{
		StartFight();
		// The test waits until the player has lost some of the starting 1350 HP, so finding 1350
		// after the restart shows the stats were reset.
		Assert.True(CombatScene.Until(() => Stats.Hp < 1350f, 90));
		CombatScene.Tap("buttonPause");
		TapUi("Restart");
		Answer(true);

		Assert.True(CombatScene.Until(() => Starts == 2, 120));
		Assert.Equal("False False False", CombatEnd);
		Assert.Equal(1350f, Stats.Hp);
		Assert.True(Combat.IsNotPaused());
		Assert.False(CombatScene.Find(Overlay.TrimEnd('/')).activeSelf);
	}

	[Fact]
	public void SurrenderEndsTheFightAsALossAndGoesToTheEnemySelection()
	{
		StartFight();
		LeagueManager leagues = GameObject.Find("LeagueManager").GetComponent<LeagueManager>();
		CombatScene.Tap("buttonPause");
		TapUi("Surrender");
		Answer(true);
		Assert.Equal("False False False", CombatEnd);
		Assert.Equal(GameManager.State.ENEMY_SELECT, Entered);
		Assert.Equal(TournamentData.CombatData.CombatStatus.DEFEATED, leagues.GetCurrentTier().Combats[0].Status);
	}

	[Fact]
	public void TheMiniStoreSellsAPotionToTheFight()
	{
		StartGameForFight();
		// With 100 soft currency, the 50 left afterwards shows the potion cost 50.
		Game.PlayerProfile.AddSoftCurrency(100);
		EnterFight();
		Assert.Equal(0, Player.PotionSystemWrapper.HealthPotionQuantity);
		CombatScene.Tap("buttonPause");
		EngineHost.Tick(Frame, 2);
		ItemCardController[] cards = CombatScene.Find(Overlay + "List").GetComponentsInChildren<ItemCardController>();
		// Gift entries are for the store's gift category only.
		Assert.DoesNotContain(cards, c => c.StoreItemData.Id == "Gift");
		ItemCardController card = cards.First(c => c.StoreItemData.ItemData.Id == "HealthPotion");
		card.BtnBuy.Tap();
		Answer(true);

		Assert.Equal(50, Game.PlayerProfile.CurrentSoftCurrency);
		Assert.Equal(1, Player.PotionSystemWrapper.HealthPotionQuantity);
		Assert.Equal("1", CombatScene.Find(CombatScene.Hud + "PotionObjects/PotionMenu/HealthImage/Count").GetComponent<SpriteText>().Text);
		// The bought type's button comes on; the types the player has none of stay off.
		GuiController gui = Combat.GuiControllerWrapper;
		Assert.True(gui._isHealthPotionEnabled);
		Assert.False(gui._isAttackPowerPotionEnabled || gui._isStaminaPotionEnabled);
		Assert.Equal("50", CombatScene.Find(Overlay + "SoftCurrency").GetComponent<SpriteText>().Text);
	}

	[Fact]
	public void TheMiniStoreOpensForAPlayerWhoSoldTheirShield()
	{
		StartGameForFight();
		// The default wooden shield is removed before the fight, and the mini-store must still
		// list the health potion.
		Game.PlayerProfile.RemoveItem(Game.ItemDatabase["WoodenShield"].StoreData[0], true);
		EnterFight();
		CombatScene.Tap("buttonPause");
		EngineHost.Tick(Frame, 2);

		ItemCardController[] cards = CombatScene.Find(Overlay + "List").GetComponentsInChildren<ItemCardController>();
		Assert.Contains(cards, c => c.StoreItemData.ItemData.Id == "HealthPotion");
	}

	[Fact]
	public void EachOptionToggleIsKeptAcrossARestart()
	{
		StartFight();
		CombatScene.Tap("buttonPause");
		TapUi("Settings");
		Assert.True(CombatScene.Find("UICamera/Options").activeSelf);
		Assert.False(CombatScene.Find(Overlay.TrimEnd('/')).activeSelf);
		foreach (string toggle in CombatScene.OptionsToggles)
		{
			TapUi(toggle);
			// Each tap turns its option off, which the label shows as "_offTextId".
			Assert.Equal("_offTextId", OptionLabel(toggle));
		}
		SettingsManager settings = SettingsManager.Instance;
		Assert.False(settings.BGMEnabled || settings.CrowdFeedback || settings.SFXEnabled || settings.BuyingConfirmation
			|| settings.PushNotificationsEnabled || settings.ViolenceEnabled);
		Assert.False(CPushNotification.Enabled);
		Assert.False(CLocalNotification.Enabled);

		// Pushes back on registers again.
		TapUi("game");
		Assert.True(CPushNotification.Enabled);
		Assert.True(CLocalNotification.Enabled);
		TapUi("Ok");
		Assert.True(CombatScene.Find(Overlay.TrimEnd('/')).activeSelf);

		RestartGame();
		// After the restart, every option stays off except push notifications, which were turned
		// back on.
		Assert.False(settings.BGMEnabled || settings.CrowdFeedback || settings.SFXEnabled || settings.BuyingConfirmation || settings.ViolenceEnabled);
		Assert.True(settings.PushNotificationsEnabled);
	}

	[Fact]
	public void WithSoundEffectsAndViolenceOffTheFightIsSilentAndBloodless()
	{
		StartFight();
		// Sound and violence are turned off for the first fight and toggled back on for the
		// second, which must then be heard and leave blood.
		ToggleOptions("sound", "violence");
		Lose();
		Assert.False(EnemySwingWasHeard());
		Assert.Null(GameObject.Find("BloodPool(Clone)"));

		// The restart button on the end screen starts the second fight.
		TapWhenEnabled("buttonMoreGamesAnchor/buttonRestartBattle");
		Assert.True(CombatScene.Until(() => Starts == 2, 120));
		ToggleOptions("sound", "violence");
		Lose();
		Assert.True(EnemySwingWasHeard());
		Assert.NotNull(GameObject.Find("BloodPool(Clone)"));
	}

	private static bool EnemySwingWasHeard()
	{
		// Any sound channel that still holds the EnemySwing clip counts as the swing having been
		// heard.
		return SoundManager.Instance.GetComponents<AudioSource>().Any(channel => channel.clip.name == "EnemySwing");
	}
}
