// Stands in for the banner-ad plugin's settings; it only holds them.
public static class CAdManagerConfig
{
	// Milliseconds between banner rotations.
	public static uint AdRotationTime;
}
