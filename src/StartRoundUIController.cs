/*
 * Start-round screen that shows the spin button only when the wheel is ready and a rewarded ad is
 * available.
 */
using UnityEngine.UI;
using UnityEngine;

public class StartRoundUIController : MonoBehaviour
{

    private static StartRoundUIController instance;

    public Text coinText;
    public GameObject fppTimer;

    public GameObject spinButton;

    void Awake()
    {
        instance = this;
    }

    void OnEnable()
    {
        spinButton.SetActive(MonkeyUIController.instance.spinWheel.Ready && AdManager.IncentivizedAdAvaialable());
    }

    public static void DisableSpinButton()
    {
        // Does nothing if no instance has woken or if it was destroyed.
        if (instance) instance.spinButton.SetActive(false);
    }

}
