/*
 * Singleton holding the scene's UI references, reached by other code through instance.
 * SetCoinsText writes the same coin string to both the start-round and the in-game UI.
 */
using UnityEngine;

public class MonkeyUIController : MonoBehaviour
{
    public static MonkeyUIController instance;

    public GameUIController gameUIController;
    public StartRoundUIController startRoundUIController;

    public GameObject previewRopePrefab;
    public Camera uiCamera;
    public CaltarenAnimSkip caltarenAnimSkip;

    public SpinWheel spinWheel;

    public Popup_TripleCoins tripleCoinsPopup;

    void Awake()
    {
        // A second instance throws instead of replacing the first.
        if (instance != null)
        {
            throw new UnityException("Trying to create multiple MonkeyUIControllers");
        }
        else
        {
            instance = this;
        }
    }


    public void SetCoinsText(string _coinsTxt)
    {
        startRoundUIController.coinText.text = _coinsTxt;
        gameUIController.coinText.text = _coinsTxt;
    }
}
