using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a clean stand-in engine and its own empty save folder, then starts the
/// game the way the host does: a "GameManager" object, then frames.
/// </summary>
public abstract class GameTestBase : IDisposable
{
	protected const float Frame = 1f / 30f;
	protected readonly string SaveFolder;

	protected GameTestBase()
	{
		SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		EngineHost.Reset();
		EngineHost.SetPersistentDataPath(SaveFolder);
	}

	protected GameManager StartGame()
	{
		new GameObject("GameManager").AddComponent<GameManager>();
		EngineHost.Tick(Frame);
		return GameManager.Instance;
	}

	/// <summary>
	/// Ends the running program and starts it again on the same save folder.
	/// </summary>
	protected GameManager RestartGame()
	{
		EngineHost.Reset();
		EngineHost.SetPersistentDataPath(SaveFolder);
		return StartGame();
	}

	/// <summary>
	/// Adds the items to the player's inventory and equips them, as a buy of each leaves them.
	/// </summary>
	protected static void Wear(GameManager game, params string[] itemIds)
	{
		foreach (string itemId in itemIds)
		{
			game.PlayerProfile.AddItem(game.ItemDatabase[itemId]);
			game.PlayerProfile.EquipItem((ItemEquippable)game.ItemDatabase[itemId]);
		}
	}

	protected string SaveFile
	{
		get { return Path.Combine(SaveFolder, "Save.bin"); }
	}

	public void Dispose()
	{
		EngineHost.Reset();
		if (Directory.Exists(SaveFolder))
		{
			Directory.Delete(SaveFolder, true);
		}
	}
}
