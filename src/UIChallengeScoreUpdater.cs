/*
 * Shows challenge progress as "current / total" on every assigned text label, and passes its two
 * button handlers on to GameController to quit challenge mode or die.
 */
using UnityEngine;
using UnityEngine.UI;

public class UIChallengeScoreUpdater : MonoBehaviour {
    public static UIChallengeScoreUpdater inst = null;
    [SerializeField]
    Text[] textObjects;
    int totalPlatforms;

    void Awake()
    {
        if (!inst)
        {
            inst = this;
        }
    }

    public void SetTotalPlatforms(int val)
    {
        totalPlatforms = val;
        // Resets the shown count against the new total, so a value of 12 displays "0 / 12".
        UpdateText("0");
    }

    public void UpdateText(string currentVal)
    {
        for (int i = 0; i < textObjects.Length; i++)
        {
            textObjects[i].text = currentVal + " / " + totalPlatforms.ToString();
        }
    }

    public void Reset()
    {
        GameController.instance.QuitChallengeMode();
    }

    public void Rerty()
    {
        GameController.instance.Die();
    }
}
