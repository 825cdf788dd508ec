using System;

/// <summary>
/// Marks a string field that holds a text id, shown through LocaleManager.GetString.
/// </summary>
[AttributeUsage(AttributeTargets.Field)]
public class TextIdAttribute : Attribute
{
}
