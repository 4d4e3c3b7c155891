/*
 * Drives one popup panel shared through a private static instance. Static methods fill it with a
 * description and either one Okay button or a left/right pair. Each call clears earlier button
 * listeners, adds Close first and then the optional callback, and shows only the buttons in use.
 * Display calls need this object's Start to have run, because the label Text fields are found
 * there.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class UIPopup : MonoBehaviour {

	public Button OkayButton;
	Text okayText;
	public Button LeftButton;
	Text leftText;
	public Button RightButton;
	Text rightText;
	public GameObject panel;
	public Text Description;

	//Static instance
	private static UIPopup instance = null;

	void Awake ()
	{
		// Only the first instance is kept; a later copy removes just this component, and its
		// GameObject stays.
		if(instance == null) {
			instance = this; //Set to self
		}
		else {
			Destroy(this); //Destroy duplicated
		}
	}

	void Start ()
	{
		leftText = LeftButton.GetComponentInChildren<Text>();
		rightText = RightButton.GetComponentInChildren<Text>();
		okayText = OkayButton.GetComponentInChildren<Text>();
	}

	public static void DisplayTextSingleButton(string description, string buttonText = "Okay", System.Action buttonCallback = null)
	{
		instance.Description.text = description;

		instance.okayText.text = buttonText;
		// All three buttons are cleared, so callbacks left from an earlier two-button popup cannot
		// fire from this one.
		instance.OkayButton.onClick.RemoveAllListeners();
		instance.LeftButton.onClick.RemoveAllListeners();
		instance.RightButton.onClick.RemoveAllListeners();
		instance.OkayButton.onClick.AddListener(Close);
		// Close is added before the callback, so the panel hides first and the callback can reopen
		// the popup with new content.
		if (buttonCallback != null) instance.OkayButton.onClick.AddListener(() => buttonCallback());

		instance.OkayButton.gameObject.SetActive(true);
		instance.LeftButton.gameObject.SetActive(false);	
		instance.RightButton.gameObject.SetActive(false);	
		instance.panel.SetActive(true);

		instance.Description.SetAllDirty();

		Canvas.ForceUpdateCanvases(); //For correct popup arrow position
	}


	public static void DisplayCoinRewardedTextOptions(string description, string coinText, string leftButtonText = "Yes", string rightButtonText = "No", System.Action leftButtonCallback = null, System.Action rightButtonCallback = null)
	{
	}

	public static void Close()
	{
		instance.panel.SetActive(false);
	}

	public static void DisplayTextOptions(string description, string leftButtonText, string rightButtonText)
	{
		// Null callbacks mean both buttons only close the panel.
		DisplayTextOptions(description, null, null, leftButtonText, rightButtonText);
	}

	public static void DisplayTextOptions(string description, System.Action leftButtonCallback = null, System.Action rightButtonCallback = null, string leftButtonText = "Yes", string rightButtonText = "No")
	{

		instance.Description.text = description;

		instance.leftText.text = leftButtonText;
		// Only this button's listeners are cleared here; the Okay button keeps its old listeners
		// but is hidden below.
		instance.LeftButton.onClick.RemoveAllListeners();
		instance.LeftButton.onClick.AddListener(Close);
		if (leftButtonCallback != null) instance.LeftButton.onClick.AddListener(() => leftButtonCallback());

		instance.rightText.text = rightButtonText;
		instance.RightButton.onClick.RemoveAllListeners();
		instance.RightButton.onClick.AddListener(Close);
		if (rightButtonCallback != null) instance.RightButton.onClick.AddListener(() => rightButtonCallback());

		instance.LeftButton.gameObject.SetActive(true);
		instance.RightButton.gameObject.SetActive(true);
		instance.OkayButton.gameObject.SetActive(false);
		instance.panel.SetActive(true);
	}
}
