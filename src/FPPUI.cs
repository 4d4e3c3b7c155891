/*
 * Runs the first-purchase offer. When enabled, it stores the first time the offer was shown (Unix
 * seconds) once, shares that time with UIHandler, and wires the purchase button to IAPManager for
 * the package. A successful purchase stores flags, unlocks the Dragon skin and hides the offer
 * button. A failed purchase only shows a popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class FPPUI : MonoBehaviour {

    public static int FPPStartTime = 0;

    private const string FPPPackage = "monkeyropes_first_purchase_package";

    [SerializeField]
    private Button purchaseButton;

    private void OnEnable()
    {
        // An unset key reads as 0, which means the offer has never been shown, so the current time
        // is saved as its start.
        FPPStartTime = PlayerPrefs.GetInt("FPPTime");

        if(FPPStartTime == 0)
        {
            FPPStartTime = (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1).ToUniversalTime()).TotalSeconds;
            PlayerPrefs.SetInt("FPPTime", FPPStartTime);
            PlayerPrefs.Save();
        }
        UIHandler.FPPStartTime = FPPStartTime;

        // Old listeners are cleared first; otherwise each enable would add another, and one click
        // would start several purchases.
        purchaseButton.onClick.RemoveAllListeners();
        purchaseButton.onClick.AddListener(() => IAPManager.BuyProduct(FPPPackage, PurchaseSuccess, PurchaseFailed));
        purchaseButton.GetComponentInChildren<Text>().text = IAPManager.GetCostText(FPPPackage);
    }

    void PurchaseSuccess(string _productID)
    {
        // A value of 1 is nonzero, so the FPPTime == 0 check in GameController.PreGameTasks no
        // longer passes.
        PlayerPrefs.SetInt("FPPTime", 1);
        PlayerPrefs.SetInt("noAds", 1);
        PlayerPrefs.SetInt("HasFPP", 1);

        SkinManager.UnlockChar("Dragon");
        SkinManager.SavePurchases();

        //Hide the iap outside of the room
        UIHandler.instance.FPP_SOR_Button.SetActive(false);

        PlayerPrefs.Save();
        UIPopup.DisplayTextSingleButton("Purchase successful!", "Okay", null);
    }

    void PurchaseFailed(string _productID)
    {
        UIPopup.DisplayTextSingleButton("Purchase Failed", "Okay", null);
    }

    public void NoThanks()
    {
        MonkeyUIController.instance.startRoundUIController.fppTimer.SetActive(true);
    }
}
