// Stands in for the banner-ad plugin. Shows no ad; it records whether it is set up and whether
// a banner was asked to be shown (with its type and position) or hidden.
public static class CAdManager
{
	public enum AdType
	{
		AD_TYPE_TEXT_DISPLAY
	}

	public enum AdPosition
	{
		BOTTOM
	}

	public static bool Initialized;
	public static bool Visible;
	public static AdType ShownType;
	public static AdPosition ShownPosition;

	public static void Init()
	{
		Initialized = true;
	}

	public static void Destroy()
	{
		Initialized = false;
		Visible = false;
	}

	public static void ShowAd(AdType type, AdPosition position)
	{
		ShownType = type;
		ShownPosition = position;
		Visible = true;
	}

	public static void HideAd()
	{
		Visible = false;
	}

	public static bool IsVisible()
	{
		return Visible;
	}

	// Per-frame tick of the plugin; with no ads there is nothing to rotate.
	public static void Update()
	{
	}
}
