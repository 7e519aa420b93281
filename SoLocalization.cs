using System.Collections.Generic;

/// <summary>
/// Holds the loaded languages: each language's table maps an identifier to its text.
/// SoLocalizationLoadAgent fills them; SoLocalizationText reads them.
/// </summary>
public class SoLocalization
{
	public static string PreferredLanguage;
	public static string DefaultLanguage;
	public static Dictionary<string, Dictionary<string, string>> Languages = new Dictionary<string, Dictionary<string, string>>();
}
