/*
 * Loads every language's strings from one JSON text asset into a table per language code, then
 * starts in English. SetLanguage only records the code and looks up its glyph sprite. Strings are
 * resolved on each GetString call, falling back to English and then to the key's own name. The
 * constructor sets the static instance, so the last one built is the one other code reaches.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public enum StringKey
{
    TITLESCENE_01,
    GNR_CONFIRMATION,
    SYS_QUIT_GAME,
    GNR_DOWNLOAD,
    GNR_UPLOAD
}

/// <summary>
/// UI strings per language from Resources/Data/Localization, and the title sprite and language
/// glyph per language from Resources/Sprites/localization (title_&lt;code&gt;, glyph_&lt;code&gt;).
/// </summary>
public class LocalizationManager
{
    public const string DefaultLanguage = "en";
    const string SpriteAtlas = "Sprites/localization";

    public static LocalizationManager instance;

    public string currentLanguage { get; private set; }
    public Sprite currentLanguageGlyph { get; private set; }

    readonly Dictionary<string, Dictionary<string, string>> strings = new Dictionary<string, Dictionary<string, string>>();

    public LocalizationManager()
    {
        instance = this;
        var data = JsonUtility.FromJson<LanguageList>(Resources.Load<TextAsset>("Data/Localization").text);
        foreach (var language in data.languages)
        {
            // A repeated language code replaces the earlier table, and a repeated key within one
            // language keeps the last text.
            var table = strings[language.code] = new Dictionary<string, string>();
            foreach (var entry in language.strings) table[entry.key] = entry.text;
        }
        SetLanguage(DefaultLanguage);
    }

    public void SetLanguage(string code)
    {
        // The code is not checked against the loaded tables: an unknown code is kept, its glyph
        // comes back null, and GetString falls back to English.
        currentLanguage = code;
        currentLanguageGlyph = SpriteLoader.Get(SpriteAtlas, "glyph_" + code);
    }

    public Sprite GetTitleSprite(string code)
    {
        return SpriteLoader.Get(SpriteAtlas, "title_" + code);
    }

    /// <summary>The string in the current language, else in English, else the key's name.</summary>
    public string GetString(StringKey key)
    {
        Dictionary<string, string> table;
        string text;
        if (strings.TryGetValue(currentLanguage, out table) && table.TryGetValue(key.ToString(), out text)) return text;
        // Example: if "fr" lacks GNR_UPLOAD, the English text is returned; if English lacks it
        // too, the result is "GNR_UPLOAD".
        return strings[DefaultLanguage].TryGetValue(key.ToString(), out text) ? text : key.ToString();
    }

    [Serializable]
    public class LanguageList
    {
        public Language[] languages;
    }

    [Serializable]
    public class Language
    {
        public string code;
        public Entry[] strings;
    }

    [Serializable]
    public class Entry
    {
        public string key;
        public string text;
    }
}
