// The game's texts: Get(key) gives the text of the chosen language from src/Resources/Localization/<language>.json,
// falling back to English, then to the key itself.
using System.Collections.Generic;
using System.Text.Json;
using UnityEngine;

public static class GameLocalization
{
    private const string DefaultLanguage = "English";

    private static string currentLanguage = DefaultLanguage;
    private static Dictionary<string, string> texts;
    private static Dictionary<string, string> defaultTexts;

    /// <summary>
    /// The language texts are given in, e.g. "English" or "Chinese".
    /// </summary>
    public static string language
    {
        get { return currentLanguage; }
        set
        {
            currentLanguage = value;
            texts = null;
        }
    }

    public static string Get(string key)
    {
        if (texts == null)
        {
            texts = Load(currentLanguage);
        }
        if (defaultTexts == null)
        {
            defaultTexts = Load(DefaultLanguage);
        }
        string text;
        if (key != null && (texts.TryGetValue(key, out text) || defaultTexts.TryGetValue(key, out text)))
        {
            return text;
        }
        return key;
    }

    private static Dictionary<string, string> Load(string languageName)
    {
        TextAsset file = Resources.Load<TextAsset>("Localization/" + languageName);
        if (file == null)
        {
            return new Dictionary<string, string>();
        }
        return JsonSerializer.Deserialize<Dictionary<string, string>>(file.text);
    }
}
