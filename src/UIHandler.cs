/*
 * Sets which UI panels are visible from GameController.currentState. Update compares that state
 * each frame with the last one seen and calls UpdateUI on a change, and UpdateUI turns panels on
 * or off for that state. LateUpdate handles the Escape key through the shared static ESCConsumed
 * flag, so handlers that set it earlier in the frame take precedence, and it clears the flag at
 * frame end. A start time in Unix-style seconds, read from PlayerPrefs, controls the FPP button
 * and the unlock check.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;


public class UIHandler : MonoBehaviour
{
	[SerializeField]
	GameObject Game_UI;
	[SerializeField]
	GameObject SOR_UI;
	[SerializeField]
	GameObject EOR_UI;
	[SerializeField]
	GameObject CharacterSelect_UI;
	[SerializeField]
	GameObject MainMenu_UI;
	[SerializeField]
	GameObject FPP_UI;
	public GameObject FPP_SOR_Button;
	[SerializeField]
	GameObject Rate_UI;
	[SerializeField]
	GameObject[] reward_UIToInit;
	public GameObject AdventSkipUI;
	public GameObject AdventUnlockPopup;
	public FirstPushNotification firstPushNotification;
	public GameObject challengeMode;

	GameStates currentUIState;
	public static int FPPStartTime; //Set in Start on new loading level and when the offer shows
	const string popupID = "KittenCharacter";

	public static UIHandler instance = null;

	void Awake()
	{
		if (!instance)
		{
			instance = this;
		}
		else
		{
			Destroy(this); //Fixes issue of duplicates coming in from other scenes
		}

		for (int i = 0; i < reward_UIToInit.Length; i++) //Initialize these UIs before Start is called
		{
			reward_UIToInit[i].SetActive(true);
		}
	}


	void Start ()
	{
		UpdateUI();
		// Undoes the activation made in Awake, once the first UpdateUI has run.
		for (int i = 0; i < reward_UIToInit.Length; i++)
		{
			reward_UIToInit[i].SetActive(false);
		}

                // GetInt returns 0 for a missing key, and CanUnlockFppChar treats 0 as no start
                // time stored.
                FPPStartTime = PlayerPrefs.GetInt("FPPTime");

		// Writes the key only when the stored value differs from the constant.
		if(PlayerPrefs.GetString("popupID") != popupID) PlayerPrefs.SetString("popupID", popupID);
	}


	public static bool CanUnlockFppChar 	//Bool calced from timer to check if can unlock
	{
		get
		{
			// Takes the absolute difference in seconds between now and FPPStartTime and compares
			// it with the remote hour count times 3600. With a 24-hour duration, more than 86400
			// seconds must have passed. A start time of 0 always gives false.
			return FPPStartTime != 0 && Mathf.Abs((int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1).ToUniversalTime()).TotalSeconds - FPPStartTime) > 3600 * RemoteSync.FppTimerDurationHours;
		}
	}

	public static bool ESCConsumed;

	//Consume ESC key in the children first
	//General ESC
	void LateUpdate ()
	{
		// Running in LateUpdate lets handlers in Update set ESCConsumed this frame and so block
		// this general handling.
		if (Input.GetKeyDown(KeyCode.Escape) && !ESCConsumed)
		{
			// The state switch is skipped while any of these popups is open, so Escape then only
			// closes the FPP or Rate panel below.
			if (!Rate_UI.activeInHierarchy && !FPP_UI.activeInHierarchy && !AdventSkipUI.activeInHierarchy && !AdventUnlockPopup.activeInHierarchy)
			{
				switch (currentUIState)
				{
				case GameStates.SOR:
				case GameStates.MAIN_MENU:
					if (!ESCConsumed)
					UIPopup.DisplayTextOptions("Are you sure you want to quit\nMonkey Ropes?", () => Application.Quit(), UIPopup.Close, "Yes", "No");

					ESCConsumed = true;
					break;
				case GameStates.CHARSELECT:
					// Only the state changes here; the next frame's Update sees it and calls
					// UpdateUI.
					GameController.currentState = GameStates.SOR;
					ESCConsumed = true;
					break;


				case GameStates.PLAYING:
					ESCConsumed = true;  //To avoid breaking unlock character scren playing twice bug
					GameController.instance.Die();
					break;
				case GameStates.EOR:
					if (!ESCConsumed)
					{
						ESCConsumed = true;
						GameController.instance.Die();
					}
					break;
				}
			}



			// These checks do not look at ESCConsumed set by the switch, but the switch only runs
			// with both panels closed, so they act only when a popup is open.
			if (FPP_UI.activeInHierarchy)
			{
				FPP_UI.SetActive(false);
				ESCConsumed = true;
			}
			else if (Rate_UI.activeInHierarchy)
			{
				Rate_UI.SetActive(false);
				ESCConsumed = true;
			}





		}



		// Cleared every frame, so a consumed Escape blocks handling only in the frame it was
		// pressed.
		ESCConsumed = false;
	}

	void Update ()
	{
		//Check for state update in game controller
		if (currentUIState != GameController.currentState) UpdateUI();
		// Recorded after the comparison, so UpdateUI runs once per state change rather than every
		// frame.
		currentUIState = GameController.currentState;
	}

	public void UpdateUI()
	{
		switch (GameController.currentState)
		{
		case GameStates.MAIN_MENU:
			Game_UI.SetActive(false);
			SOR_UI.SetActive(false);
			EOR_UI.SetActive(false);
			CharacterSelect_UI.SetActive(false);
			MainMenu_UI.SetActive(true);

			AudioController.Play("Intro");

			break;
		case GameStates.SOR:
			Game_UI.SetActive(false);
			SOR_UI.SetActive(true);
			EOR_UI.SetActive(false);
			CharacterSelect_UI.SetActive(false);

			ValidateFPPTimer();

			break;
		case GameStates.EOR:
			Game_UI.SetActive(true);	//Needed for proper Top Score Validation
			SOR_UI.SetActive(false);
			EOR_UI.SetActive(true);
			CharacterSelect_UI.SetActive(false);
			break;
		case GameStates.PLAYING:
			Game_UI.SetActive(true);
			SOR_UI.SetActive(false);
			EOR_UI.SetActive(false);
			CharacterSelect_UI.SetActive(false);
			break;
		case GameStates.CHARSELECT:
			Game_UI.SetActive(false);
			SOR_UI.SetActive(false);
			EOR_UI.SetActive(false);
			CharacterSelect_UI.SetActive(true);
			break;
		}
	}

	void ValidateFPPTimer()
	{	
		// Hides the button once more than 172800 seconds have passed since FPPStartTime or HasFPP
		// is 1, and otherwise shows it only when a start time exists. With FPPStartTime 0, the
		// elapsed value is the full epoch time, so the first branch hides it.
		if(Mathf.Abs((int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1).ToUniversalTime()).TotalSeconds - FPPStartTime) > 172800 || PlayerPrefs.GetInt("HasFPP") == 1)   //48hrs
		{
			FPP_SOR_Button.SetActive(false);
		}
		else if(FPPStartTime > 0)
		{
			FPP_SOR_Button.SetActive(true);
		}
	}

	public void leaveCharacterSelect()
	{
		GameController.currentState = GameStates.SOR;
		UpdateUI();
	}
	public void GoToStartOfRound()
	{
		GameController.currentState = GameStates.SOR;
		// The check avoids restarting the jungle ambience if it is already playing.
		if(!AudioController.IsPlaying("Amb_Jungle")) AudioController.Play("Amb_Jungle");
		AudioController.Stop("Amb_Cave");
		UpdateUI();
	}

	public void PopupFPP()
	{
		FPP_UI.SetActive(true);
	}
	public void RateMePopup()
	{
		Rate_UI.SetActive(true);
	}

	public void OpenCharacterSelect()
	{
		// UpdateUI is not called here; Update picks up the new state in the next frame.
		GameController.currentState = GameStates.CHARSELECT;
	}


	public void SetGameUI(GameObject newUI)
	{
		// Hides the current game UI before swapping the reference, so later UpdateUI calls toggle
		// the new object.
		Game_UI.SetActive(false);
		Game_UI = newUI;
	}
}
