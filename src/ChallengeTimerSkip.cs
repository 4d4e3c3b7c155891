/*
 * Sells the "challenge_mode_unlock" product through IAPManager. On success it cancels the
 * scheduled notification, deletes the "ChristmasUnlock" pref, shows the unlock popup, plays an
 * alert and a confirmation, then refreshes every EnterChallengeLevel button in the scene. On
 * failure it only shows an error popup. OnEnable refreshes the displayed price each time the
 * object is shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class ChallengeTimerSkip : MonoBehaviour
{
	[SerializeField]
	private Text price;
	public void PurchaseTimeSkip()
	{
		IAPManager.BuyProduct("challenge_mode_unlock", delegate(string value)
		{
			NotificationManager.CancelChristmasNotif();
			PlayerPrefs.DeleteKey("ChristmasUnlock");
			UIHandler.instance.AdventUnlockPopup.SetActive(true);
			AudioController.Play("UI_Xmas_Alert");
			UIPopup.DisplayTextSingleButton("Purchase successful", "Okay", null);
			EnterChallengeLevel[] buttons = FindObjectsOfType<EnterChallengeLevel>();
			foreach(EnterChallengeLevel button in buttons)
				button.RefreshButtonStates();
		},delegate(string value)
		{
			UIPopup.DisplayTextSingleButton("Purchase Failed", "Okay", null);
		});
	}

	void OnEnable()
	{
		price.text = IAPManager.GetCostText("challenge_mode_unlock");
	}
}
