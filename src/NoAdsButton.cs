/*
 * Offers the ad-removal purchase and hides itself once the noAds key exists in PlayerPrefs,
 * whatever its value. A successful purchase stores that key and removes the banner ad.
 */
using UnityEngine;

public class NoAdsButton : MonoBehaviour
{
    private void OnEnable()
    {
        if(PlayerPrefs.HasKey("noAds"))
        {
            gameObject.SetActive(false);
        }
    }

    public void PurchaseAdRemoval()
    {
        IAPManager.BuyProduct("monkeyropes_remove_ads", purchaseSuccessful, purchaseFailed);

    }

    public void purchaseSuccessful(string result)
    {       
        PlayerPrefs.SetInt("noAds", 1);
        AdManager.RemoveBannerAd();
        gameObject.SetActive(false);
    }

    public void purchaseFailed(string result)
    {
        UIPopup.DisplayTextSingleButton("Purchase Failed", "Okay");
    }
}
