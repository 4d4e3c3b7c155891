/*
 * Handles the character currently offered as a reward, identified by the static Collection and
 * SkinIndex pair (Id = Collection[SkinIndex]). ConfirmUnlock unlocks that skin, removes it from
 * the unlockable pool and stores the running unlock total. Reroll works only while more than one
 * character remains. It plays a rewarded video, logs a "re_roll" analytics event, and after the ad
 * calls SelectNewCharacter, which redraws until a different character is offered and rebuilds the
 * unlock display.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Analytics;

public class CharacterReroll : MonoBehaviour
{
    /// <summary>
    /// Set by whichever instance ran Awake last.
    /// </summary>
    public static CharacterReroll Inst { get; private set; }
    public GameObject rerollButton;

    public static List<int> Collection { get; set; }
    public static int SkinIndex { get; set; }

    public static int Id => Collection[SkinIndex];

    void Awake()
    {
        Inst = this;
    }

    public void ConfirmUnlock()
    {
        SkinManager.UnlockChar(PlayerController.instance.skinInfo[Id].name);
        PlayerController.instance.RemoveCharacterFromUnlockables(Id);
        EndOfRound.characterUnlocks++;
        // Persists the incremented EndOfRound counter under "TotalUnlocks" and saves immediately.
        PlayerPrefs.SetInt("TotalUnlocks", EndOfRound.characterUnlocks);
        PlayerPrefs.Save();
        SkinManager.SavePurchases();
    }

    public void Reroll()
    {
        if (PlayerController.instance.NumRemainingCharactersToUnlock() > 1)
        {
            // Captured before the ad plays, so the callback compares against the character that
            // was offered when the player pressed reroll.
            var oldCharacterID = CharacterReroll.Id;
            AdManager.ShowVideoAd(() => { SelectNewCharacter(oldCharacterID); }, AdFailed, UserCancelled);
            Analytics.CustomEvent("rewarded_ad", new Dictionary<string, object>
            {
                {"type", "re_roll" }
            });
        }
    }

    private void AdFailed()
    {
        UIPopup.DisplayTextSingleButton("Network Error: \nContent not available", "Okay", null);
    }

    private void UserCancelled()
    {
        UIPopup.DisplayTextSingleButton("No reward given because ad was skipped", "Okay", null);
    }

    public void SelectNewCharacter(int oldCharacter)
    {
        // Relies on UnlockRandomCharacter updating Collection/SkinIndex; it loops until Id
        // changes, which Reroll's more-than-one check makes possible.
        while (CharacterReroll.Id == oldCharacter) 
            EndOfRound.instance.UnlockRandomCharacter(true);
        // The old reward display is torn down before the new character's unlock moment starts.
        RewardMeshSpawner.instance.CleanupUnlockMoment();
        RewardMeshSpawner.instance.StartUnlockMoment();
    }
}
