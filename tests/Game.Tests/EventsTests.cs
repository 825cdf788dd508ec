/*
 * Tests the timed-event feed from download to effect. Each test writes comma-separated event lines
 * to a file in the save folder's server directory. It points AppManager's update URL at that
 * folder as a file URI, starts a GameManager, and ticks frames until TimedEventManager reports the
 * download. Event windows are set relative to the current UTC time: from -1 to +1 hours is active
 * now, and from -3 to -1 hours has already ended. The tests then check multipliers, gift
 * announcements and store offers, item visibility and messages. They also check that bad lines, a
 * comma-decimal culture and a distant time zone change nothing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using UnityEngine;
using Xunit;

/// <summary>
/// Timed events downloaded at boot from a file:// UpdateUrl, cached, and read by the profile and GameManager.
/// </summary>
public class EventsTests : FightTestBase
{
	private string EventsFile
	{
		// The update URL is set to this file's folder, not to the file itself.
		get { return Path.Combine(SaveFolder, "server", "gameEvents_dev"); }
	}

	/// <summary>
	/// A line "TYPE,id,start,end,args" whose window runs from and to the given hours from now (UTC).
	/// </summary>
	private static string Line(string type, string id, double fromHours, double toHours, string args)
	{
		// The "o" format writes round-trip timestamps carrying the UTC marker. Line("GIFT",
		// "Xmas", -1, 1, "Gladius"), for example, gives "GIFT,Xmas,<an hour ago>,<an hour
		// ahead>,Gladius".
		return type + "," + id + "," + DateTime.UtcNow.AddHours(fromHours).ToString("o") + "," + DateTime.UtcNow.AddHours(toHours).ToString("o") + "," + args;
	}

	/// <summary>
	/// Writes the events file, starts the game with UpdateUrl pointing at its folder, and runs frames
	/// until the download has been parsed (or gives up after about a second).
	/// </summary>
	private GameManager StartGameWithEvents(params string[] lines)
	{
		Directory.CreateDirectory(Path.GetDirectoryName(EventsFile));
		File.WriteAllLines(EventsFile, lines);
		new GameObject("GameManager").AddComponent<GameManager>();
		AppManager.Instance._updateUrl = new Uri(Path.GetDirectoryName(EventsFile)).AbsoluteUri;
		// The first tick is passed as the start action, so the download handler is attached before
		// any frame can finish the download.
		WaitForDownload(() => EngineHost.Tick(Frame));
		return GameManager.Instance;
	}

	private static void WaitForDownload(Action start)
	{
		bool downloaded = false;
		// The handler is subscribed before start runs, so a download that completes on the very
		// first frame still sets the flag.
		GameManager.Instance.GetComponent<TimedEventManager>().EventGameEventsDownloaded += () => downloaded = true;
		start();
		// The wait is at most 200 rounds of a 5 ms sleep plus one tick. On timeout it returns
		// silently, so the test fails on its own asserts instead.
		for (int i = 0; i < 200 && !downloaded; i++)
		{
			Thread.Sleep(5);
			EngineHost.Tick(Frame);
		}
	}

	[Fact]
	public void GlobalMultiplyerCountsWhileActiveAndComesFromTheCacheOffline()
	{
		GameManager game = StartGameWithEvents(
			Line("GLOBAL_MULTIPLYER", "DoubleXp", -1, 1, "XP,2"),
			Line("GLOBAL_MULTIPLYER", "TripleSc", -1, 1, "SC,3"),
			Line("GLOBAL_MULTIPLYER", "OldHc", -3, -1, "HC,4"));
		Assert.Equal(2f, game.PlayerProfile.GetXpMultiplier());
		Assert.Equal(3f, game.PlayerProfile.GetScMultiplier());
		// The HC window ended an hour ago, so that multiplier stays at 1.
		Assert.Equal(1f, game.PlayerProfile.GetHcMultiplier());

		// The second start is offline but uses the same save folder, so the multipliers can only
		// come from the cached copy of the first download.
		EngineHost.Reset();
		EngineHost.SetPersistentDataPath(SaveFolder);
		EngineHost.SetInternetReachability(NetworkReachability.NotReachable);
		game = StartGame();

		Assert.Equal(2f, game.PlayerProfile.GetXpMultiplier());
		Assert.Equal(3f, game.PlayerProfile.GetScMultiplier());
	}

	[Fact]
	public void AFightWonWhileAMultiplierIsActivePaysItsMultiple()
	{
		CombatScene.Register();
		EnemySelectionScene.Register();
		Game = StartGameWithEvents(
			Line("GLOBAL_MULTIPLYER", "DoubleXp", -1, 1, "XP,2"),
			Line("GLOBAL_MULTIPLYER", "TripleSc", -1, 1, "SC,3"),
			Line("GLOBAL_MULTIPLYER", "OldXp", -3, -1, "XP,5"));
		Leagues.OnTournamentSelection(1, 0, 0);
		EnterFight();
		Win();

		// twice the fight's 68 XP (level 1's 100, then 36) and three times its 102 SC; the old x5 ended
		Assert.Equal(2, Game.PlayerProfile.CurrentLevel);
		Assert.Equal(36, Game.PlayerProfile.CurrentXp);
		Assert.Equal(306, Game.PlayerProfile.CurrentSoftCurrency);
	}

	[Fact]
	public void NewGiftIsAnnouncedOnceAcrossDownloads()
	{
		// The logged events are shared across tests, so they are cleared before counting.
		FlurryAgent.Events.Clear();
		StartGameWithEvents(Line("GIFT", "Xmas", -1, 1, "Gladius"));
		// Resuming from pause starts a second download. Assert.Single then shows the gift was
		// announced only once over both downloads.
		WaitForDownload(() => EngineHost.SendApplicationPause(false));

		FlurryAgent.LoggedEvent announced = Assert.Single(FlurryAgent.Events, e => e.Name == "GIFT_AVAILABLE");
		// The announced parameter joins the event id and its argument: "Xmas - Gladius".
		Assert.Equal("Xmas - Gladius", announced.Parameters["gift"]);
	}

	private static ItemCardController GiftCard()
	{
		return StoreScene.Store.ListWrapper.GetComponentsInChildren<ItemCardController>()
			.FirstOrDefault(card => card.StoreItemData != null && card.StoreItemData.Id.StartsWith("Gift"));
	}

	[Fact]
	public void VisibilityEventShowsAHiddenStoreItem()
	{
		StoreScene.Register();
		// This is the baseline without events, in which the helmet is not among the shown items.
		StoreTutorial.Skip(StartGame()).GotoStore("ChampionHelmet", null);
		StoreScene.Wait(4.5f);
		Assert.DoesNotContain("ChampionHelmet", StoreScene.ShownItems());

		// A fresh engine on the same save, now with the visibility event, must list the helmet.
		EngineHost.Reset();
		EngineHost.SetPersistentDataPath(SaveFolder);
		StoreScene.Register();
		StartGameWithEvents(Line("ITEM_VISIBILITY", "ShowChampion", -1, 1, "ChampionHelmet,Store,true")).GotoStore("ChampionHelmet", null);
		StoreScene.Wait(4.5f);

		Assert.Contains("ChampionHelmet", StoreScene.ShownItems());
	}

	[Fact]
	public void GiftIsOfferedInTheStoreUntilClaimed()
	{
		StoreScene.Register();
		GameManager game = StoreTutorial.Skip(StartGameWithEvents(Line("GIFT", "Xmas", -1, 1, "HealthPotion")));
		// The potion count is taken before the claim so the gain can be measured.
		int potions = game.PlayerProfile.PlayerConfig.ItemHealthPotion.Amount;
		game.GotoStore(null, "Consumable");
		StoreScene.Wait(4.5f);

		// Claiming the gift adds one potion. On the next store visit the gift card is no longer
		// offered.
		GiftCard().BtnBuy.Tap();
		StoreScene.Wait();
		Assert.Equal(potions + 1, game.PlayerProfile.PlayerConfig.ItemHealthPotion.Amount);

		game.GotoStore(null, "Consumable");
		StoreScene.Wait(4.5f);
		Assert.Null(GiftCard());
	}

	[Fact]
	public void MessageIsShownOnceThenMarkedDisplayed()
	{
		LeagueScene.Register();
		GameManager game = StartGameWithEvents(
			Line("MESSAGE", "Welcome", -1, 1, "WelcomeText"),
			Line("MESSAGE", "Expired", -3, -1, "ExpiredText"));

		game.GotoState(GameManager.State.LEAGUE_MENU);
		EngineHost.Tick(Frame, 12);
		Assert.Equal("WelcomeText", WindowManager.Instance.Window.GetComponent<PopupControl>()._msgLabel.Text);
		Assert.True(game.GetComponent<TimedEventManager>().MessageWasDisplayed("Welcome"));

		// On the second visit the message is already marked displayed, so no window opens. The
		// expired message is never shown at all.
		game.GotoState(GameManager.State.LEAGUE_MENU);
		EngineHost.Tick(Frame, 12);
		Assert.True(WindowManager.Instance.Window == null);
	}

	[Fact]
	public void OneBadLineDoesNotDropTheOthers()
	{
		GameManager game = StartGameWithEvents(
			"BONUS,Unknown,whatever",
			Line("GLOBAL_MULTIPLYER", "BadNumber", -1, 1, "SC,lots"),
			Line("GLOBAL_MULTIPLYER", "DoubleXp", -1, 1, "XP,2"));

		Assert.Equal(2f, game.PlayerProfile.GetXpMultiplier());
	}

	[Fact]
	public void MultiplierIsReadTheSameWhateverTheDeviceCulture()
	{
		CultureInfo culture = CultureInfo.CurrentCulture;
		// German formatting uses a decimal comma, yet "2.5" must still read as 2.5. The original
		// culture is restored in finally so later tests are unaffected.
		CultureInfo.CurrentCulture = new CultureInfo("de-DE");
		try
		{
			GameManager game = StartGameWithEvents(Line("GLOBAL_MULTIPLYER", "MoreXp", -1, 1, "XP,2.5"));

			Assert.Equal(2.5f, game.PlayerProfile.GetXpMultiplier());
		}
		finally
		{
			CultureInfo.CurrentCulture = culture;
		}
	}

	[Fact]
	public void EventWindowsAreUtcWhateverTheDeviceTimeZone()
	{
		string timeZone = Environment.GetEnvironmentVariable("TZ");
		// On Unix-like systems, TZ and ClearCachedData change the local zone. If the times were
		// read as Tokyo local time (UTC+9), the two-hour window would shift nine hours and miss
		// the present.
		Environment.SetEnvironmentVariable("TZ", "Asia/Tokyo");
		TimeZoneInfo.ClearCachedData();
		try
		{
			GameManager game = StartGameWithEvents(Line("GLOBAL_MULTIPLYER", "DoubleXp", -1, 1, "XP,2"));

			Assert.Equal(2f, game.PlayerProfile.GetXpMultiplier());
		}
		finally
		{
			Environment.SetEnvironmentVariable("TZ", timeZone);
			TimeZoneInfo.ClearCachedData();
		}
	}
}
