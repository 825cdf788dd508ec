/// <summary>
/// The kinds of asset a [Late] reference may hold.
/// </summary>
public enum AllowedAssets
{
	Prefab,
	Texture2D
}
