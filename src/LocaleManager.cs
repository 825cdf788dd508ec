using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Text lookup by text id. The table is this asset type, loaded once from Resources "Strings".
/// </summary>
public class LocaleManager : ScriptableObject
{
	[Serializable]
	public class Entry
	{
		public string _id;
		public string _text;
	}

	public Entry[] _entries;

	private static Dictionary<string, string> _strings;

	#region Public Methods
	/// <summary>
	/// Returns the text for the id; an id missing from the table comes back as itself.
	/// </summary>
	public static string GetString(string textId)
	{
		if (_strings == null)
		{
			Load();
		}
		string text;
		if (textId != null && _strings.TryGetValue(textId, out text))
		{
			return text;
		}
		return textId;
	}
	#endregion

	#region Private Methods
	private static void Load()
	{
		_strings = new Dictionary<string, string>();
		LocaleManager table = Resources.Load<LocaleManager>("Strings");
		if (table == null || table._entries == null)
		{
			Debug.LogWarning("LocaleManager: no Strings table, ids are shown as they are");
			return;
		}
		foreach (Entry entry in table._entries)
		{
			_strings[entry._id] = entry._text;
		}
	}
	#endregion
}
