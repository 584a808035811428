/*
 * Keeps one language and its key-to-text table in this singleton. The table is built lazily:
 * GetLocString and GetCurrentLanguage load it on their first call, and GetFont goes through
 * GetCurrentLanguage, so it loads the table too. LoadTable is the only writer of both fields,
 * whether it runs from LoadLocalizationInfos or from SetCurrentLanguageString, which can also
 * store the choice.
 */
using System.Collections.Generic;
using JSON;
using UnityEngine;

/// <summary>
/// Member names are also resource and save names through ToString, so renaming one changes its
/// table path, font path and saved value.
/// </summary>
public enum Language
{
    english,
    korean,
    japanese,
}

/// <summary>
/// Texts and font of the current language. The tables are Resources/Localization/{language}; the
/// language is the one saved by the picker, else the system's, else English.
/// </summary>
public class CLocalizationManager : CSingleton<CLocalizationManager>
{
    /// <summary>
    /// The stored value is the enum name, which GetLanguageWithString reads back.
    /// </summary>
    private const string SAVE_KEY = "Language";

    private Language m_language = Language.english;
    /// <summary>
    /// Null until the first LoadTable, and that null is how the lazy loaders below tell that
    /// nothing has been loaded yet.
    /// </summary>
    private Dictionary<string, string> m_dicLocString;

    public void LoadLocalizationInfos()
    {
        // GetString returns an empty string for a key that was never set, so Length 0 means no
        // saved choice.
        string strSaved = PlayerPrefs.GetString(SAVE_KEY);
        if (strSaved.Length > 0)
        {
            LoadTable(GetLanguageWithString(strSaved));
            return;
        }

        switch (Application.systemLanguage)
        {
            case SystemLanguage.Korean:
                LoadTable(Language.korean);
                break;
            case SystemLanguage.Japanese:
                LoadTable(Language.japanese);
                break;
            default:
                LoadTable(Language.english);
                break;
        }
    }

    private void LoadTable(Language language)
    {
        m_language = language;
        // The table is replaced before loading, so a missing or unreadable table leaves an empty
        // table instead of the previous language's strings, and every lookup then returns its key.
        m_dicLocString = new Dictionary<string, string>();
        TextAsset table = Resources.Load("Localization/" + m_language.ToString(), typeof(TextAsset)) as TextAsset;
        JSONObject jsonTable = table == null ? null : JSONObject.Parse(table.text);
        if (jsonTable == null)
        {
            Debug.Log("Localization table missing : " + m_language);
            return;
        }

        foreach (KeyValuePair<string, JSONValue> entry in jsonTable)
        {
            // If a key appears more than once, the last value read wins.
            m_dicLocString[entry.Key] = entry.Value.Str;
        }
    }

    /// <summary>
    /// A key missing from the table comes back as the key itself, so the gap shows on screen.
    /// </summary>
    public string GetLocString(string strKey)
    {
        if (m_dicLocString == null)
        {
            LoadLocalizationInfos();
        }

        string strValue;
        if (m_dicLocString.TryGetValue(strKey, out strValue))
        {
            return strValue;
        }

        Debug.Log("Missing localized string : " + strKey);
        return strKey;
    }

    public Font GetFont()
    {
        return Resources.Load("Fonts/font_" + GetCurrentLanguage().ToString(), typeof(Font)) as Font;
    }

    public Language GetCurrentLanguage()
    {
        if (m_dicLocString == null)
        {
            LoadLocalizationInfos();
        }
        return m_language;
    }

    /// <summary>
    /// The strings the language buttons pass ("english", "korean", "japanese"); any other is English.
    /// </summary>
    public Language GetLanguageWithString(string strLanguage)
    {
        // For example, " Japanese " gives japanese and "jp" gives english.
        switch (strLanguage.Trim().ToLowerInvariant())
        {
            case "korean":
                return Language.korean;
            case "japanese":
                return Language.japanese;
            default:
                return Language.english;
        }
    }

    public void SetCurrentLanguageString(string strLanguage, bool bSave)
    {
        Language language = GetLanguageWithString(strLanguage);
        // With bSave false the choice is not stored, so after a restart the saved or system
        // language is used again.
        if (bSave)
        {
            PlayerPrefs.SetString(SAVE_KEY, language.ToString());
            PlayerPrefs.Save();
        }
        LoadTable(language);
    }

    public string GetLanguageImagePath(Language language)
    {
        // English and any language without its own case get the English flag.
        switch (language)
        {
            case Language.korean:
                return "UI/icon_flag_ko";
            case Language.japanese:
                return "UI/icon_flag_ja";
            default:
                return "UI/icon_flag_en";
        }
    }
}
