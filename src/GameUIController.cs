/*
 * Controls the in-round UI: the score labels, the warning marker, and two object groups that swap
 * between normal and challenge play. The reset button goes through GameController.Die.
 */
using UnityEngine;
using UnityEngine.UI;
using Stats;

public class GameUIController : MonoBehaviour
{
    public Text coinText;
    public Text[] scores;
    public RectTransform warning;
    [SerializeField]
    GameObject[] gameUIObjects;
    [SerializeField]
    GameObject[] challengeUIObjects;

    public void ResetButtonPressed()
    {
        GameController.instance.Die();
    }

    public void SetScore(string _score)
    {
        for (int i = 0; i < scores.Length; i++)
            scores[i].text = _score;
    }

    public void SetWarningPos(float _yPos)
    {
        // Both anchors share one point, pinning the marker to the right edge (x = 1) at a fraction
        // of the parent's height; for example, 0.5 is the middle.
        warning.anchorMax = warning.anchorMin = new Vector2(1, _yPos);
    }

    public void ToggleWarning(bool _state)
    {
        if(warning != null && warning.gameObject != null)
            warning.gameObject.SetActive(_state);
    }

    public void SetChallengeUI()
    {
        // Hiding runs before showing, so an object listed in both groups ends up active.
        for (int i = 0; i < gameUIObjects.Length; i++)
            gameUIObjects[i].SetActive(false);
        for (int i = 0; i < challengeUIObjects.Length; i++)
            challengeUIObjects[i].SetActive(true);
    }
    public void SetGameUI()
    {
        for (int i = 0; i < challengeUIObjects.Length; i++)
            challengeUIObjects[i].SetActive(false);
        for (int i = 0; i < gameUIObjects.Length; i++)
            gameUIObjects[i].SetActive(true);
    }
}
