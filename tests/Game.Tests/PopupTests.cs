/*
 * Exercises PopupManager's ready-made popups and WindowManager's window stack after a game start.
 * It covers one answer per tap, buttons that call a method by name, timed info popups, and a popup
 * refilled with new buttons. It also covers how a new window closes the popups under it, and how
 * popups past the depth limit are queued or refused. CurrentPopup reads the PopupControl on the
 * topmost window. Most steps tick a dozen or more frames so that opening and closing have finished
 * before the asserts.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Popups and windows through PopupManager and WindowManager as GameManager creates them.
/// </summary>
public class PopupTests : GameTestBase
{
	/// <summary>
	/// A script a popup button can call by name.
	/// </summary>
	public class PopupReceiver : MonoBehaviour
	{
		/// <summary>
		/// This counts the calls that reach Chosen through its method name.
		/// </summary>
		public int Calls;

		/// <summary>
		/// Chosen is private, so the popup can reach it only by the name string "Chosen".
		/// </summary>
		void Chosen()
		{
			Calls++;
		}
	}

	private static PopupControl CurrentPopup
	{
		// This throws when no window is open.
		get { return WindowManager.Instance.Window.GetComponent<PopupControl>(); }
	}

	private static GameObject SmallPopup
	{
		get { return Resources.Load<GameObject>("Popups/Small"); }
	}

	private static PopupInfo Info(string title)
	{
		PopupInfo info = new PopupInfo();
		info.SetTexts(title, "message");
		return info;
	}

	[Fact]
	public void ConfirmationPopupRaisesOneAnswerPerTap()
	{
		StartGame();
		int confirmed = 0, notConfirmed = 0;
		PopupManager.Instance.EventPopupConfirmed += () => confirmed++;
		PopupManager.Instance.EventPopupNotConfirmed += () => notConfirmed++;

		// The first popup is answered with its first button (Yes) and the second with its second
		// (No), so each event should count exactly one.
		PopupManager.Instance.ShowConfirmationPopup("Sure?", "Really?", PopupManager.PopupType.Small, "Yes", "No");
		EngineHost.Tick(Frame, 12);
		Assert.Equal("Yes", CurrentPopup._buttonOneLabel.Text);
		CurrentPopup._buttonOne.Tap();
		EngineHost.Tick(Frame, 12);

		PopupManager.Instance.ShowConfirmationPopup("Sure?", "Really?", PopupManager.PopupType.Small, "Yes", "No");
		EngineHost.Tick(Frame, 12);
		CurrentPopup._buttonTwo.Tap();
		EngineHost.Tick(Frame, 12);

		Assert.Equal(1, confirmed);
		Assert.Equal(1, notConfirmed);
		Assert.Null(WindowManager.Instance.Window);
	}

	[Fact]
	public void TwoButtonPopupCallsTheCallersMethodByName()
	{
		StartGame();
		PopupReceiver receiver = new GameObject("Receiver").AddComponent<PopupReceiver>();

		PopupManager.Instance.ShowTwoButtonPopup("Choose", "One or two", PopupManager.PopupType.Medium, "One", "Chosen", receiver, "Close");
		EngineHost.Tick(Frame, 12);
		CurrentPopup._buttonOne.Tap();

		Assert.Equal(1, receiver.Calls);
	}

	[Fact]
	public void InfoPopupClosesItselfAfterItsTime()
	{
		StartGame();

		// The two-second info popup is checked after the first batch of frames and must be gone
		// after the second.
		PopupManager.Instance.ShowInfoPopup("Saved", 2f);
		EngineHost.Tick(Frame, 30);
		Assert.Equal("Saved", CurrentPopup._msgLabel.Text);
		EngineHost.Tick(Frame, 45);

		Assert.Null(WindowManager.Instance.Window);
		Assert.False(PopupManager.Instance.Loading);
	}

	[Fact]
	public void InfoPopupWaitsUnderANewerPopupThenCloses()
	{
		StartGame();

		PopupManager.Instance.ShowInfoPopup("Saved", 2f);
		EngineHost.Tick(Frame, 30);
		// The newer popup opens above the info popup, whose time runs out beneath it. Closing the
		// newer popup then leaves no window at all.
		PopupManager.Instance.ShowSimplePopup("Later", "Read me", PopupManager.PopupType.Small);
		EngineHost.Tick(Frame, 45);
		Assert.Equal("Later", CurrentPopup._titleLabel.Text);

		CurrentPopup._buttonOne.Tap();
		EngineHost.Tick(Frame, 24);

		Assert.Null(WindowManager.Instance.Window);
	}

	[Fact]
	public void APopupFilledAgainShowsAllItsNewButtons()
	{
		StartGame();
		PopupManager.Instance.ShowSimplePopup("Note", "One button", PopupManager.PopupType.Small);
		EngineHost.Tick(Frame, 12);

		PopupInfo info = Info("Note");
		info.ButtonOneLabel = "One";
		info.ButtonTwoLabel = "Two";
		info.ButtonThreeLabel = "Three";
		// Refilling a popup that was shown with one button must switch on buttons two and three.
		CurrentPopup.SetInfo(info);

		Assert.True(CurrentPopup._buttonTwo.gameObject.activeSelf && CurrentPopup._buttonThree.gameObject.activeSelf);
	}

	[Fact]
	public void ReparentingKeepsTheLocalPlaceUnderTheNewAnchor()
	{
		Transform oldAnchor = new GameObject("OldAnchor").transform;
		oldAnchor.position = new Vector3(5, 0, 0);
		Transform newAnchor = new GameObject("NewAnchor").transform;
		newAnchor.position = new Vector3(0, 3, 0);
		Transform icon = new GameObject("Icon").transform;

		// The local place is kept, so the icon at local zero moves from (5,0,0) to the new
		// anchor's (0,3,0).
		Utils.SetParent(icon, oldAnchor);
		Utils.SetParent(icon, newAnchor);

		Assert.Equal(newAnchor.position, icon.position);
	}

	[Fact]
	public void NewWindowClosesThePopupsUnderIt()
	{
		StartGame();
		GameObject first = WindowManager.Instance.CreatePopup(SmallPopup, Info("First"));
		GameObject second = WindowManager.Instance.CreatePopup(SmallPopup, Info("Second"));

		GameObject window = WindowManager.Instance.CreateWindow(Resources.Load<GameObject>("Popups/Big"));
		EngineHost.Tick(Frame, 12);

		// Unity's == reports destroyed objects as null, which Assert.Null would not detect.
		Assert.True(first == null && second == null);
		Assert.Same(window, WindowManager.Instance.Window);
	}

	[Fact]
	public void PopupsPastTheDepthWaitTheirTurnAndTitlesAreNotShownTwice()
	{
		StartGame();
		// Eight popups fit. A ninth titled "Popup3" repeats a shown title and is refused. A new
		// title, "Queued", is held back; both calls return null.
		for (int i = 1; i <= 8; i++)
		{
			Assert.NotNull(WindowManager.Instance.CreatePopup(SmallPopup, Info("Popup" + i)));
		}
		Assert.Null(WindowManager.Instance.CreatePopup(SmallPopup, Info("Popup3")));
		Assert.Null(WindowManager.Instance.CreatePopup(SmallPopup, Info("Queued")));
		EngineHost.Tick(Frame, 12);

		WindowManager.Instance.CloseWindow();
		EngineHost.Tick(Frame, 24);

		Assert.Equal("Queued", CurrentPopup._titleLabel.Text);
	}

	[Fact]
	public void AWindowDropsTheQueuedPopupsWithTheirTexts()
	{
		StartGame();
		// Nine popups are created before the window opens, so some are still waiting when the
		// window drops them. Only the popups made after the window can surface once it closes.
		for (int i = 1; i <= 9; i++)
		{
			WindowManager.Instance.CreatePopup(SmallPopup, Info("Old" + i));
		}
		WindowManager.Instance.CreateWindow(Resources.Load<GameObject>("Popups/Big"));
		EngineHost.Tick(Frame, 12);
		for (int i = 1; i <= 7; i++)
		{
			WindowManager.Instance.CreatePopup(SmallPopup, Info("New" + i));
		}
		WindowManager.Instance.CreatePopup(SmallPopup, Info("NewQueued"));
		EngineHost.Tick(Frame, 12);

		WindowManager.Instance.CloseWindow();
		EngineHost.Tick(Frame, 24);

		Assert.Equal("NewQueued", CurrentPopup._titleLabel.Text);
	}

	[Fact]
	public void ClosedWindowsLeaveNeitherDepthNorObjectBehind()
	{
		StartGame();
		for (int i = 1; i <= 8; i++)
		{
			WindowManager.Instance.CreatePopup(SmallPopup, Info("Popup" + i));
		}
		// Closing everything frees the depth, so a new popup can be created again.
		WindowManager.Instance.CloseAllWindows();
		EngineHost.Tick(Frame, 12);
		Assert.NotNull(WindowManager.Instance.CreatePopup(SmallPopup, Info("After")));

		// A bare object with no PopupControl can still be a window, and closing it destroys it.
		GameObject plain = WindowManager.Instance.CreateWindow(new GameObject("Plain"));
		WindowManager.Instance.CloseWindow();
		EngineHost.Tick(Frame, 12);

		Assert.True(plain == null);
	}
}
