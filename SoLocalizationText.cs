using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// One localized string, named by its identifier in the language tables.
/// </summary>
public class SoLocalizationText : ScriptableObject
{
	public string identifier;

	/// <summary>
	/// The text in the preferred language, else in the default language, else the identifier.
	/// </summary>
	public string Text
	{
		get
		{
			string text;
			if (TryGetText(SoLocalization.PreferredLanguage, out text)) return text;
			if (TryGetText(SoLocalization.DefaultLanguage, out text)) return text;
			return identifier;
		}
	}

	/// <summary>
	/// The names of the loaded languages, in ordinal order.
	/// </summary>
	public static string[] AllLanguages
	{
		get { return SoLocalization.Languages.Keys.OrderBy(name => name, System.StringComparer.Ordinal).ToArray(); }
	}

	bool TryGetText(string language, out string text)
	{
		Dictionary<string, string> table;
		text = null;
		return language != null && identifier != null
			&& SoLocalization.Languages.TryGetValue(language, out table)
			&& table.TryGetValue(identifier, out text);
	}
}
