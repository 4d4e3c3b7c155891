using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Looks texts up by key in a table shipped with the game: one "key,text" entry a line, the text
/// being everything after the first comma. A key missing from the table is its own text.
/// </summary>
public class Localisation : MonoBehaviour
{
    public static Localisation Inst;

    [SerializeField]
    private TextAsset table;

    private Dictionary<string, string> texts = new Dictionary<string, string>();

    void Awake()
    {
        Inst = this;

        if (table == null)
        {
            return;
        }

        string[] lines = table.text.Split('\n');
        for (int i = 0; i < lines.Length; i++)
        {
            string line = lines[i].Trim();
            int comma = line.IndexOf(',');
            if (comma <= 0)
            {
                continue;
            }

            // A later line with the same key replaces the earlier one.
            texts[line.Substring(0, comma).Trim()] = line.Substring(comma + 1).Trim();
        }
    }

    public string GetLocalisedString(string key)
    {
        string text;
        if (key != null && texts.TryGetValue(key, out text))
        {
            return text;
        }
        return key;
    }
}
