using System.Collections.Generic;
using System.IO;
using UnityEngine;

/// <summary>
/// The game's texts in one language, read once from Resources "Texts" (one key=value line each).
/// An unknown key comes back as itself.
/// </summary>
public class TextManager
{
    private static TextManager instance;
    private Dictionary<string, string> strings = new Dictionary<string, string>();

    private TextManager()
    {
        StringReader reader = new StringReader(Resources.Load<TextAsset>("Texts").text);
        string line;
        while ((line = reader.ReadLine()) != null)
        {
            int index = line.IndexOf('=');
            if (index > 0)
            {
                strings[line.Substring(0, index)] = line.Substring(index + 1);
            }
        }
    }

    public static TextManager GetInstance()
    {
        return instance ?? (instance = new TextManager());
    }

    public static string GetString(string key)
    {
        string value;
        return GetInstance().strings.TryGetValue(key, out value) ? value : key;
    }
}
