using UnityEngine;
/// <summary>
/// Handles showing the first push notificaiton as well as the first rate me notification on first character unlock.
/// </summary>
public class FirstPushNotificationNotifier : MonoBehaviour
{
    /// <summary>
    /// Function to trigger a push notification and/or rate me.
    /// </summary>
    public void TriggerPushPopUpIfNeeded()
    {
        // Uses the key "ratemeShown", not the "RateMeShown" written in FirstPushNotification; the
        // two keys are tracked separately.
        if (PlayerPrefs.GetInt("SeenNotifPopup", 0) == 1 && PlayerPrefs.GetInt("ratemeShown", 0) == 0)
        {
            UIHandler.instance.RateMePopup();
		    PlayerPrefs.SetInt("ratemeShown", 1);
        }
	
        // The push popup shows only the first time this runs; the rate-me check above still runs
        // every time.
        if (PlayerPrefs.GetInt("FirstCharUnlock", 0) == 1)
            return;

        UIHandler.instance.firstPushNotification.gameObject.SetActive(true);

        PlayerPrefs.SetInt("FirstCharUnlock", 1);
        PlayerPrefs.Save();
    }
}
