/// <summary>
/// Language flavour of the build: curLanguage picks store, SDK and product ids, curLanguageText
/// picks texts and art. Every name has its own value because callers switch over several of them.
/// </summary>
public static class GameVersion
{
	public enum Language
	{
		EN,
		Japanese,
		JA,
		JP,
		Korean,
		KO,
		KOR,
		ZH,
		CN,
		CH,
		SCH,
		TW,
		TCH,
		ES,
		SPANISH,
		PORUGESE,
		DE
	}

	public static Language curLanguage = Language.EN;
	public static Language curLanguageText = Language.EN;
}
