/*
 * Checks the player profile: default equipment and stats on a new game, saving and reloading, a
 * damaged save falling back to a new game, and level-ups driven by XP against the level table. It
 * also checks that stat points are bounded by caps. RestartGame loads from the file that
 * SaveImmediately wrote, so a save must succeed before each reload.
 */
using System.IO;
using Xunit;

/// <summary>
/// The start, the save file and the player's progression.
/// </summary>
public class ProfileTests : GameTestBase
{
	[Fact]
	public void NewGameWearsDefaultItemsAtFullHealth()
	{
		PlayerProfile profile = StartGame().PlayerProfile;

		Assert.Equal(1, profile.CurrentLevel);
		Assert.Equal("LeatherArmor", profile.PlayerEquipment.Armor.Id);
		Assert.Equal("LeatherHelmet", profile.PlayerEquipment.Helmet.Id);
		Assert.Equal("WoodenShield", profile.PlayerEquipment.Shield.Id);
		Assert.Equal("Gladius", profile.PlayerEquipment.Weapon.Id);
		// (initial 20 + armour 5 + helmet 2) x 50, (10 + 5) x 1, (30 + 5) x 2
		Assert.Equal(1350f, profile.PlayerConfig.Stats.BaseHp);
		Assert.Equal(1350f, profile.PlayerConfig.Stats.Hp);
		Assert.Equal(15f, profile.PlayerConfig.Stats.AttackPower);
		Assert.Equal(70f, profile.PlayerConfig.Stats.Stamina);
		Assert.Equal("HealthPotion", profile.PlayerConfig.ItemHealthPotion.ItemData.Id);
		Assert.Equal(0, profile.PlayerConfig.ItemStaminaPotion.Amount);
	}

	[Fact]
	public void SavedProfileIsLoadedOnTheNextStart()
	{
		GameManager game = StartGame();
		PlayerProfile profile = game.PlayerProfile;
		// 130 XP uses level 1's 100 and leaves 30 at level 2.
		profile.AddXP(130);
		profile.AddSoftCurrency(250);
		profile.AddHardCurrency(7);
		profile.AddItem(game.ItemDatabase["Mace"]);
		profile.EquipItem((ItemEquippable)game.ItemDatabase["Mace"]);
		profile.AddItem(game.ItemDatabase["HealthPotion"]);
		Assert.True(profile.AddPointsAttack(2));
		Assert.True(game.SaveImmediately());

		PlayerProfile loaded = RestartGame().PlayerProfile;

		Assert.NotSame(profile, loaded);
		Assert.Equal(2, loaded.CurrentLevel);
		Assert.Equal(30, loaded.CurrentXp);
		Assert.Equal(250, loaded.CurrentSoftCurrency);
		Assert.Equal(profile.CurrentHardCurrency, loaded.CurrentHardCurrency);
		Assert.Equal("Mace", loaded.PlayerEquipment.Weapon.Id);
		Assert.Equal(1, loaded.PlayerConfig.ItemHealthPotion.Amount);
		Assert.Equal(profile.PlayerConfig.Stats.AttackPower, loaded.PlayerConfig.Stats.AttackPower);
		Assert.Equal(profile.PlayerConfig.Stats.Hp, loaded.PlayerConfig.Stats.Hp);
		// Each launch raises the launch counter by exactly one.
		Assert.Equal(1, loaded.LaunchTime - profile.LaunchTime);
	}

	[Fact]
	public void DamagedSaveStartsANewGame()
	{
		GameManager game = StartGame();
		game.PlayerProfile.AddSoftCurrency(500);
		Assert.True(game.SaveImmediately());
		byte[] bytes = File.ReadAllBytes(SaveFile);
		// One byte near the end of the file is altered, and loading must then start a new game.
		bytes[bytes.Length - 3] ^= 0x5A;
		File.WriteAllBytes(SaveFile, bytes);

		PlayerProfile profile = RestartGame().PlayerProfile;

		Assert.Equal(0, profile.CurrentSoftCurrency);
		Assert.Equal("Gladius", profile.PlayerEquipment.Weapon.Id);
		Assert.Equal(1350f, profile.PlayerConfig.Stats.Hp);
	}

	[Fact]
	public void LevelUpPaysTheLevelRewardAndRefillsHealth()
	{
		PlayerProfile profile = StartGame().PlayerProfile;
		// HP is lowered first so the refill on levelling up can be seen.
		profile.PlayerConfig.Stats.Hp = 100;

		// 100 leaves level 1, 150 leaves level 2: 260 reaches level 3 with 10 left
		profile.AddXP(260);

		Assert.Equal(3, profile.CurrentLevel);
		Assert.Equal(10, profile.CurrentXp);
		// Two levels gained pay 2 hard currency and 6 stat points.
		Assert.Equal(2, profile.CurrentHardCurrency);
		Assert.Equal(6, profile.StatPointsBuffer);
		Assert.Equal(profile.PlayerConfig.Stats.BaseHp, profile.PlayerConfig.Stats.Hp);
	}

	[Fact]
	public void XpLandingOnALevelBoundaryStartsTheNextLevelEmpty()
	{
		PlayerProfile profile = StartGame().PlayerProfile;
		// 40 plus 60 is exactly level 1's 100.
		profile.AddXP(40);

		profile.AddXP(60);

		Assert.Equal(2, profile.CurrentLevel);
		Assert.Equal(0, profile.CurrentXp);
	}

	[Fact]
	public void LevelStopsAtTheLastLevelOfTheTable()
	{
		PlayerProfile profile = StartGame().PlayerProfile;

		// This is far more XP than the table needs. The level stops at the last index, with XP at
		// that level's requirement.
		profile.AddXP(100000);

		Assert.Equal(profile.LevelsInfo.Table.Length - 1, profile.CurrentLevel);
		Assert.Equal(profile.LevelsInfo.Table[profile.CurrentLevel].RequiredXP, profile.CurrentXp);
	}

	[Fact]
	public void StatPointsRaiseStatsWithinTheirCaps()
	{
		PlayerProfile profile = StartGame().PlayerProfile;

		Assert.True(profile.AddPointsHP(2));
		Assert.True(profile.AddPointsAttack(3));
		Assert.True(profile.AddPointsStamina(4));

		// Two HP points raise base HP by 100 (50 a point), 3 attack points take 15 to 18, and 4
		// stamina points add 8 to take 70 to 78.
		Assert.Equal(1450f, profile.PlayerConfig.Stats.BaseHp);
		Assert.Equal(18f, profile.PlayerConfig.Stats.AttackPower);
		Assert.Equal(78f, profile.PlayerConfig.Stats.Stamina);
		// stamina cap 250: (30 + 4 + 92) x 2 = 252
		Assert.False(profile.AddPointsStamina(92));
		// A refused add leaves stamina unchanged, while 91 points reach exactly 250.
		Assert.Equal(78f, profile.PlayerConfig.Stats.Stamina);
		Assert.True(profile.AddPointsStamina(91));
		// attack cap 1000 and HP cap 40000
		Assert.False(profile.AddPointsAttack(988));
		// HP points are 27 plus 2, and (29 + 779) x 50 = 40400 is over the HP cap.
		Assert.False(profile.AddPointsHP(779));
	}
}
