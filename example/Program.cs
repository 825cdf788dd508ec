using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Does the engine host's part: sets the save folder, creates the "GameManager" object, runs some
/// frames, prints what the player's profile holds, and exits. A second run shows the first run's
/// save loaded.
/// </summary>
public static class Program
{
	public static void Main(string[] args)
	{
		EngineHost.SetPersistentDataPath(args.Length > 0 ? args[0] : Path.Combine(Directory.GetCurrentDirectory(), "PersistentData"));
		bool saveFound = File.Exists(Path.Combine(Application.persistentDataPath, "Save.bin"));
		Console.WriteLine((saveFound ? "Loading the save in " : "New game, no save in ") + Application.persistentDataPath);

		new GameObject("GameManager").AddComponent<GameManager>();
		EngineHost.Tick(1f / 30f, 30);

		PlayerProfile profile = GameManager.Instance.PlayerProfile;
		PlayerConfig.PlayerStats stats = profile.PlayerConfig.Stats;
		Console.WriteLine("Launch count (0-6 cycle): " + profile.LaunchTime);
		Console.WriteLine("Level " + profile.CurrentLevel + ", XP " + profile.CurrentXp + ", stat points " + profile.StatPointsBuffer);
		Console.WriteLine("Soft currency " + profile.CurrentSoftCurrency + ", hard currency " + profile.CurrentHardCurrency);
		Console.WriteLine("HP " + stats.Hp + "/" + stats.BaseHp + ", attack " + stats.AttackPower + ", stamina " + stats.Stamina);
		Console.WriteLine("Equipped: " + profile.PlayerEquipment.Armor.Id + ", " + profile.PlayerEquipment.Helmet.Id + ", "
			+ profile.PlayerEquipment.Shield.Id + ", " + profile.PlayerEquipment.Weapon.Id);
		Console.WriteLine("Potions: health " + profile.PlayerConfig.ItemHealthPotion.Amount + ", attack "
			+ profile.PlayerConfig.ItemAttackPotion.Amount + ", stamina " + profile.PlayerConfig.ItemStaminaPotion.Amount);
	}
}
