using UnityEngine;

/// <summary>
/// Resolves an asset reference that may be given directly or only by its id (its Resources path).
/// </summary>
public static class AssetId
{
	public static T Resolve<T>(T direct, string id) where T : Object
	{
		if (direct != null || string.IsNullOrEmpty(id))
		{
			return direct;
		}
		return FromId<T>(id);
	}

	public static T FromId<T>(string id) where T : Object
	{
		return Resources.Load(id, typeof(T)) as T;
	}
}
