using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The game's texts by key, from the data file "Data/Localization" (a JSON object of key to text).
/// A key with no text gives the key itself.
/// </summary>
public class Localization
{
    static Localization s_instance;
    Dictionary<string, string> texts = new Dictionary<string, string>();

    public static Localization instance
    {
        get
        {
            if (s_instance == null)
            {
                s_instance = new Localization();
                TextAsset data = Resources.Load<TextAsset>("Data/Localization");
                if (data != null)
                {
                    foreach (var item in (Dictionary<string, object>)MiniJSON.Json.Deserialize(data.text))
                    {
                        s_instance.texts[item.Key] = item.Value as string;
                    }
                }
            }
            return s_instance;
        }
    }

    public string Get(string key)
    {
        string text;
        if (key != null && texts.TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }
}
