using System;

/// <summary>
/// Marks an asset reference that may be left empty and loaded later through its id counterpart field.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class LateAttribute : Attribute
{
	public AllowedAssets Allowed { get; private set; }

	public LateAttribute()
	{
	}

	public LateAttribute(AllowedAssets allowed)
	{
		Allowed = allowed;
	}
}
