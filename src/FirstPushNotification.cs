using UnityEngine;

/// <summary>
/// Script that handles the initial push notification opt-in/opt-out.
/// </summary>
public class FirstPushNotification : MonoBehaviour 
{
    /// <summary>
    /// The player has opted in.
    /// </summary>
    public void Yes()
    {
		NotificationManager.Init();
		NotificationManager.CancelAllNotifications();
		GameController.instance.UpdateNotificationText();
		// Marks that the popup was seen, both on accept and on decline.
		PlayerPrefs.SetInt("HasAcceptedNotiPopup", 1);
		PlayerPrefs.Save();
        gameObject.SetActive(false);
        PlayerPrefs.SetInt("SeenNotifPopup", 1);
    }

    /// <summary>
    /// The player has opted out.
    /// </summary>
    public void No()
    {
        gameObject.SetActive(false);
        PlayerPrefs.SetInt("SeenNotifPopup", 1);
    }

	//show rate me
	private void ShowRate()
	{
        UIHandler.instance.RateMePopup();
		PlayerPrefs.SetInt("RateMeShown", 1); //only show once for all users
		PlayerPrefs.Save();
	}
}
