using UnityEngine;
using UnityEngine.Networking;

public class OpenAppstoreURL : MonoBehaviour
{
    [SerializeField]
    private string AppStoreID;
    public string AndroidBundleID;

    [SerializeField]
    private string WebsiteUrl;

    public void Open()
    {
#if UNITY_ANDROID
        UnityEngine.Analytics.Analytics.CustomEvent("Going to App Store: " + AndroidBundleID);
        Application.OpenURL("market://details?id=" + AndroidBundleID);
#elif UNITY_IOS
#elif UNITY_SAMSUNG
#endif
    }

    public void OpenWebsite()
    {
        Application.OpenURL(WebsiteUrl);
    }

   
}
