/*
 * Each time the panel is enabled, rebuilds the static unlockedEmoji list from the '+'-joined
 * PlayerPrefs save and makes each trophy interactable when its emojiName is in that list.
 */
using System.Collections.Generic;
using UnityEngine;

public class EmojiTrophyPanel : MonoBehaviour
{
    [SerializeField]
    EmojiTrophy[] trophies;
    public static List<string> unlockedEmoji;

    private void OnEnable()
    {
        if (unlockedEmoji == null)
            unlockedEmoji = new List<string>();
        else
            unlockedEmoji.Clear();

        string savedEmojis = PlayerPrefs.GetString("EmojiUnlocked", string.Empty); 
        savedEmojis = savedEmojis.TrimEnd('+');
        // Empty entries are kept here, so an empty save yields a single empty string in the list.
        string[] emojisSeperated = savedEmojis.Split('+');
        int emojiCount = emojisSeperated.Length;
        for (int i = 0; i < emojiCount; i++)
        {
            unlockedEmoji.Add(emojisSeperated[i]);
        }

        for (int i = 0; i < trophies.Length; i++)
        {
            trophies[i].Check(unlockedEmoji.Contains(trophies[i].emojiName));
        }
    }

    void Update()
    {
    }
}
