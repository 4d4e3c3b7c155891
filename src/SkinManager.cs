/*
 * Keeps the unlocked character names in static state shared across instances and scenes. The list
 * is loaded from PlayerPrefs once and written back by SavePurchases as one '+'-separated string.
 */
using UnityEngine;
using System.Collections.Generic;

public class SkinManager : MonoBehaviour
{
    // singleton pattern
    public static SkinManager instance = null;

    public static List<string> unlockedCharacters = new List<string>();

    private static bool hasLoaded = false;

    void Awake()
    {
        if (!instance)
        {
            instance = this;
        }
        else
        {
            // Only this component is removed, not its GameObject.
            Destroy(this);
        }
    }

    void Start()
    {
        if (!hasLoaded)
        {
            string charString = PlayerPrefs.GetString("Players");
            // Returning here leaves hasLoaded false, so a later Start reads the string again, and
            // the HasFPP check is skipped.
            if (string.IsNullOrEmpty(charString)) return;
            charString = charString.TrimEnd(new char[] { '+' });
            // For example, "A+B+" trims to "A+B" and splits into A and B; blank entries and
            // repeats are skipped.
            string[] chars = charString.Split('+');

            for (int i = 0, len = chars.Length; i < len; ++i)
            {
                if (string.IsNullOrEmpty(chars[i].Trim()) == false && unlockedCharacters.Contains(chars[i]) == false)
                    unlockedCharacters.Add(chars[i]);
            }

            if (PlayerPrefs.HasKey("HasFPP"))
            {
                UnlockChar("Dragon");
                PlayerPrefs.SetInt("noAds", 1);
            }
        }

        hasLoaded = true;
    }

    public static void UnlockChar(string name)
    {
        // Repeats are matched on the trimmed name, but the name is stored as given; changes stay
        // in memory until SavePurchases.
        if (unlockedCharacters.Contains(name.Trim())) return;
        unlockedCharacters.Add(name);
    }

    public static void SavePurchases()
    {
        string overall = string.Empty;

        for (int i = 0, len = unlockedCharacters.Count; i < len; ++i)
        {
            overall += unlockedCharacters[i] + "+";
        }
        overall = overall.TrimEnd(new char[] { '+' }); //remove trailing '+'

        PlayerPrefs.SetString("Players", overall);
        PlayerPrefs.Save();
    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnApplicationQuit()
    {
    }
}
