using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sits on the level-select panel of one challenge type. Each panel registers itself when it
/// wakes, so it can be shown again after its level is left and hidden when a level is entered.
/// </summary>
public class ChallengeModeLevelSelect : MonoBehaviour
{
    private static Dictionary<challengeTypes, ChallengeModeLevelSelect> panels = new Dictionary<challengeTypes, ChallengeModeLevelSelect>();

    public challengeTypes challengeType = challengeTypes.FloorIsLava;

    void Awake()
    {
        panels[challengeType] = this;
    }

    /// <summary>
    /// The panel of the challenge type; it throws if no such panel has woken.
    /// </summary>
    public static GameObject Get(challengeTypes type)
    {
        return panels[type].gameObject;
    }

    public static void DisableAll()
    {
        foreach (ChallengeModeLevelSelect panel in panels.Values)
        {
            if (panel != null)
            {
                panel.gameObject.SetActive(false);
            }
        }
    }
}
