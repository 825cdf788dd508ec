// Stands in for the interstitial/more-games service's credentials binding; it only holds them.
namespace PlayHaven
{
	public static class PlayHavenBinding
	{
		public static string token;
		public static string secret;
	}
}
