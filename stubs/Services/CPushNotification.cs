// Stands in for the push-notification plugin. Delivers nothing; it records whether it is set up
// and whether the game registered (enabled) for pushes.
public static class CPushNotification
{
	public static bool Initialized;
	public static bool Enabled;

	public static void Init()
	{
		Initialized = true;
	}

	// Spelled as the game calls it.
	public static void Destory()
	{
		Initialized = false;
	}

	public static void ToggleEnable(bool enable)
	{
		Enabled = enable;
	}
}
