/*
 * Builds a horizontal carousel of every skin's two player models, plus an optional rope preview,
 * inside a layout group, and swaps to its own camera while enabled. Each frame Update shrinks
 * containers by their distance from the centre. When a different container reaches the centre
 * slot, it rewrites the name text and sets the button to Select, a price with Purchase, or a jump
 * to challenge mode. NextCharacter and PreviousCharacter animate the locator by one spacing.
 * `current` holds the centred index; values at or above the skin count, set by OnEnable and
 * SetForceUpdate, force the next Update to refresh the UI.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Collections;
using UnityEngine.Analytics;
using System;

public class CharacterSelect : MonoBehaviour {
	public static CharacterSelect inst = null;
	public HorizontalLayoutGroup playerLocator;
 	public float charScale = 22.0f;
	public Vector3 player1Pos;
	public Vector3 player2Pos;

	float canvasWidth;
	GameObject[] containers;

    public Camera mainCam;
    public Camera charSelectCam;

	public Text characterName;
	public Text cost;

	bool isQuitting = false;

	float intervals;
	int current;

	[SerializeField]
	GameObject TennisDownload, BouncyDownload, FishyDownload, CTADownload, BoulderDownload, IcarusDownload, IcyDownload, EpicPanel;
    [SerializeField]
    private Text noAdsText;

	GameSkin[] skinInfo;
	Dictionary<int, PreviewRope> previewRopes;

	void Awake(){
		// Only the first instance is kept in inst; later ones do not replace it.
		if(!inst){
			inst = this;
		}

        previewRopes = new Dictionary<int, PreviewRope>();
	}

	void OnEnable(){
        mainCam.enabled = false;
        charSelectCam.enabled = true;
		
		//We don't know which will be selected
		current = 999;

		// containers is null on the first enable because Start has not run yet; on later enables,
		// characters unlocked elsewhere since last time are turned back to white.
		if(containers != null) {
			for (int i = 0; i < containers.Length; i++) {
				if (SkinManager.unlockedCharacters.Contains(PlayerController.instance.skinInfo[i].name)) {
					UpdateMaterialsForPurchase(i);
				}
			}
		}
	}

	void OnDisable(){
		if(!isQuitting) {
			charSelectCam.enabled = false;
			mainCam.enabled = true;
		}
	}
	
	void OnApplicationQuit(){
		isQuitting = true;
	}

	// Use this for initialization
	void Start() {
		// Hides the download panels for the first five PLAYSIDEBUTTONS values, though only BOUNCY
		// and ICY have panels.
		for(int i=0; i<5; i++)
			EnableAndDisableButton((PLAYSIDEBUTTONS)i, false);

		skinInfo = PlayerController.instance.skinInfo;
		int size = skinInfo.Length;
		containers = new GameObject[size];
		// Content width is skins × spacing plus both paddings, e.g. 10 skins, spacing 200 and
		// 50/50 padding give 2100.
		playerLocator.GetComponent<RectTransform>().sizeDelta = new Vector2((size * playerLocator.spacing)+playerLocator.padding.left+playerLocator.padding.right, playerLocator.GetComponent<RectTransform>().sizeDelta.y);

		for(int i=0; i<size; i++){
			// A bare GameObject with a LayoutElement lets the layout group place each skin; the z
			// of -20 is set after parenting so it is local.
			containers[i] = new GameObject();
			containers[i].transform.SetParent(playerLocator.transform);
			containers[i].transform.localScale = Vector3.one;
			containers[i].AddComponent<LayoutElement>();
			Vector3 localPos = containers[i].transform.localPosition;
			localPos.z = -20.0f;
			containers[i].transform.localPosition = localPos;

			GameObject player1 = Instantiate(skinInfo[i].player1Model);
			player1.transform.SetParent(containers[i].transform);
			player1.transform.localScale = new Vector3(charScale,charScale,charScale);
			player1.transform.localPosition = player1Pos;
			player1.transform.Rotate(new Vector3(0,90,0));

			GameObject player2 = Instantiate(skinInfo[i].player2Model);
			player2.transform.SetParent(containers[i].transform);
			player2.transform.localScale = new Vector3(charScale,charScale,charScale);
			player2.transform.localPosition = player2Pos;
			player2.transform.Rotate(new Vector3(0,90,0));

            if (skinInfo[i].showRopeOnCharSelect) {
                GameObject ropePreviewTemp = Instantiate(MonkeyUIController.instance.previewRopePrefab);
                ropePreviewTemp.transform.SetParent(containers[i].transform, false);

                PreviewRope newRope = ropePreviewTemp.GetComponent<PreviewRope>();
                newRope.SetMat(skinInfo[i].ropeMat);
                newRope.SetPos(skinInfo[i].previewRopePositions);
                // Rope width is scaled by the container's scale, the same formula Update uses as
                // containers shrink.
                newRope.SetWidth(skinInfo[i].previewRopeWidth * containers[i].transform.localScale.x);

                previewRopes.Add(i, newRope);
            }

			if(!SkinManager.unlockedCharacters.Contains(skinInfo[i].name))
			{
				// Locked characters are tinted dark grey; PurchaseSuccess and
				// UpdateMaterialsForPurchase reset them to white.
				ChildMaterialModifier.ChangeChildMaterialColour (containers [i].transform, new Color(0.19607843f, 0.19607843f, 0.19607843f, 1f));
			}

			// Recursive so every nested model and rope renderer goes to the UI layer, not only the
			// container.
			SetLayerRecursively(containers[i], LayerMask.NameToLayer("UI"));
		}

		// Because the width came from size × spacing, this works out to exactly one spacing per
		// skin.
		intervals = (playerLocator.GetComponent<RectTransform>().sizeDelta.x-playerLocator.padding.left-playerLocator.padding.right) / skinInfo.Length;

		// Start offset for the saved skin: per-skin width × currentSkin, minus half the content,
		// plus half a spacing; with spacing 200, ten skins and currentSkin 3 this gives 600 − 1000
		// + 100 = −500.
		float width = playerLocator.GetComponent<RectTransform>().sizeDelta.x-playerLocator.padding.left-playerLocator.padding.right;
		width /= containers.Length;
		width *= PlayerController.currentSkin;

        width -= (playerLocator.GetComponent<RectTransform>().sizeDelta.x - playerLocator.padding.left - playerLocator.padding.right)/2;
		width += playerLocator.spacing/2;
		Vector2 pos = playerLocator.GetComponent<RectTransform>().anchoredPosition;
		pos.x = width;
		playerLocator.GetComponent<RectTransform>().anchoredPosition = pos;

		current = PlayerController.currentSkin;
		characterName.text = skinInfo[current].name;

        AudioController.Play("Tick");

		cost.text = "Select";
		// Listeners are cleared each time before adding, so the button only ever has one handler.
		cost.GetComponentInParent<Button>().onClick.RemoveAllListeners();
		// A local copy is used so the lambda keeps this index even after current changes.
		int ID = current;
		cost.GetComponentInParent<Button>().onClick.AddListener(()=>Select(ID));

		EnableAndDisableButton(skinInfo[current].myButton, true);

        // Shows the remove-ads price unless "noAds" is already 1, in which case its parent is
        // hidden.
        if (PlayerPrefs.GetInt("noAds") != 1) {
            noAdsText.text = IAPManager.GetCostText("monkeyropes_remove_ads");
        } else {
            noAdsText.transform.parent.gameObject.SetActive(false);
        }
    }

    void ShowRope(int _current) {
        // Only checks that a preview rope was built for this index and throws UnityException if
        // not; it does not change the rope.
        if (!previewRopes.ContainsKey(_current)) {
            throw new UnityException(""); // Don't have a rope for this char
        }
    }

	// Update is called once per frame
	void Update () {
		for(int count = containers.Length, j = 0; j < count; j++){
			// Converts the container's anchored x into an offset from the content centre,
			// comparable with the locator's anchored x.
			float pos = containers[j].GetComponent<RectTransform>().anchoredPosition.x-playerLocator.padding.left-((playerLocator.GetComponent<RectTransform>().sizeDelta.x-playerLocator.padding.left-playerLocator.padding.right)/2);
			// Scale is 1 − |distance| / spacing, clamped to [0.4, 1], e.g. half a spacing away
			// gives 0.5, and a full spacing or more gives 0.4.
			containers[j].transform.localScale = Vector3.one * Mathf.Clamp(1-Mathf.Clamp01(Mathf.Abs((pos - playerLocator.GetComponent<RectTransform>().anchoredPosition.x) / playerLocator.spacing)), 0.4f, 1);

            if (skinInfo[j].showRopeOnCharSelect) {
                previewRopes[j].SetWidth(skinInfo[j].previewRopeWidth * containers[j].transform.localScale.x);
            }

			float dis = pos-playerLocator.GetComponent<RectTransform>().anchoredPosition.x;
			// A container counts as centred within (−spacing/2, spacing/2]; the block runs only
			// when the centred index changes.
			if(dis <= playerLocator.spacing/2 && dis > -playerLocator.spacing/2 && current != j){
				bool showRope = skinInfo[j].showRopeOnCharSelect;
				// A sentinel value of current is replaced by j first, so skinInfo[current] stays
				// in range.
				if(current >= count)
					current = j;
				EnableAndDisableButton(skinInfo[current].myButton, false);
				EnableAndDisableButton(skinInfo[j].myButton, true);

                current = j;
                if (showRope) {
                    ShowRope(current);
                }

				AudioController.Play("Tick");

				characterName.text = skinInfo[j].name;

				if(!SkinManager.unlockedCharacters.Contains(skinInfo[j].name)){
					if(skinInfo[j].rarity == RarityLevel.EPIC) {
						EpicPanel.SetActive(true);
					}
					else {
						EpicPanel.SetActive(false);
					}
					if (skinInfo[j].rarity == RarityLevel.NON_UNLOCKABLE) {
						cost.text = "Challenge Mode!";
						cost.GetComponentInParent<Button>().onClick.RemoveAllListeners();
						cost.GetComponentInParent<Button>().onClick.AddListener(() => {
							UIHandler.instance.leaveCharacterSelect();
							UIHandler.instance.challengeMode.SetActive(true);
						});
						// Returning here leaves Update, so containers after j are not rescaled
						// this frame.
						return;
					}
					// Product id is "characters_" plus the lower-cased name without spaces or
					// commas, e.g. "Christmas Elves" becomes "characters_christmaselves".
					string str = IAPManager.GetCostText("characters_"+skinInfo[j].name.ToLower().Replace(" ",string.Empty).Replace(",",string.Empty));
					// A "$0.00" or empty price shows "Unavailable" and leaves interactable
					// untouched, but the Purchase listener is still attached below.
					if(str.Equals("$0.00") || string.IsNullOrEmpty(str)){
						str = "Unavailable";
					}else{
						cost.GetComponentInParent<Button>().interactable = true;
					}
					cost.text = str;
					cost.GetComponentInParent<Button>().onClick.RemoveAllListeners();
					string unlockName = skinInfo[j].name;
					int ID = j;
					cost.GetComponentInParent<Button>().onClick.AddListener(()=>Purchase(unlockName,ID));
				}else{
					cost.GetComponentInParent<Button>().interactable = true;
					cost.text = "Select";
					cost.GetComponentInParent<Button>().onClick.RemoveAllListeners();
					int ID = j;
					cost.GetComponentInParent<Button>().onClick.AddListener(()=>Select(ID));
					EpicPanel.SetActive(false);
				}
			}
		}
	}

	void SetLayerRecursively(GameObject obj, int layer)
  	{
    	obj.layer = layer;
    	foreach (Transform child in obj.transform)
		{
      		SetLayerRecursively(child.gameObject, layer);
    	}
	}

	public void NextCharacter(){
		StartCoroutine(lerpToNextCharacter(1));
    }

    public void PreviousCharacter(){
		StartCoroutine(lerpToNextCharacter(-1));
	}

	//takes player 1 and 2 and places them on the islands
	void PlaceCharacter(){
	}

	IEnumerator lerpToNextCharacter(int dir){
		float speed = 5;
		float timer = 0;
		Vector2 startPos = playerLocator.GetComponent<RectTransform>().anchoredPosition;
		// Snaps the current x to the nearest multiple of intervals.
		float finalXPos = Mathf.Round(playerLocator.GetComponent<RectTransform>().anchoredPosition.x / intervals);
		finalXPos *= intervals;
		float val = Mathf.Abs(startPos.x)/playerLocator.spacing;
		// finalVal is the fractional part of |x| / spacing times spacing/2, mirrored as 100 −
		// finalVal for negative x; e.g. x = −250 with spacing 200 gives 0.25 × 100 = 25, then 75.
		int finalVal = (int)((val - (int)val)*(playerLocator.spacing/2));
		if(startPos.x < 0)
			finalVal = 100 - finalVal;
		// Only with an even skin count, the snapped target moves half a spacing up when finalVal <
		// 50 and down otherwise.
		if(PlayerController.instance.skinInfo.Length % 2 == 0){
			if(finalVal < 50){
				finalXPos += playerLocator.spacing/2;
			}else{
				finalXPos -= playerLocator.spacing/2;
			}
		}
		finalXPos += playerLocator.spacing * dir;

		Vector2 endPos = new Vector2(finalXPos, playerLocator.GetComponent<RectTransform>().anchoredPosition.y);
		// Zeroes the ScrollRect's inertia so its own movement does not add to the lerp.
		playerLocator.GetComponentInParent<ScrollRect>().velocity = Vector2.zero;
		// At speed 5 this takes about 0.2 s; Vector2.Lerp clamps t, so the last frame lands
		// exactly on endPos.
		while(timer < 1){
			timer += Time.deltaTime * speed;
			playerLocator.GetComponent<RectTransform>().anchoredPosition = Vector2.Lerp(startPos, endPos, timer);
			yield return null;
		}
	}

	void PurchaseSuccess(string _name,int _id){
		// Unlocks and saves, removes the skin from the random-unlock pool, whitens its models and
		// switches the button to Select.
		SkinManager.UnlockChar(PlayerController.instance.skinInfo[_id].name);
		SkinManager.SavePurchases();
		PlayerController.instance.RemoveCharacterFromUnlockables(_id);
		UIPopup.DisplayTextSingleButton("Purchase Successful","Okay", null);
		
			ChildMaterialModifier.ChangeChildMaterialColour(containers[_id].transform,Color.white);
		
		cost.text = "Select";
		cost.GetComponentInParent<Button>().onClick.RemoveAllListeners();
		int ID = _id;
		cost.GetComponentInParent<Button>().onClick.AddListener(()=>Select(ID));
		EpicPanel.SetActive(false);

		//Have no ads if it was a monkeyrope purchase
		if (PlayerController.instance.skinInfo[ID].rarity == RarityLevel.EPIC)
		{
			PlayerPrefs.SetInt("noAds", 1);
			PlayerPrefs.Save();
		}
	}

	void PurchaseFailed(string _message){
		UIPopup.DisplayTextSingleButton("Purchase Failed","Okay", UIPopup.Close);
	}

	public void Purchase(string name, int i){
		IAPManager.BuyProduct("characters_" + name.ToLower().Replace(" ",string.Empty).Replace(",",string.Empty),
		(string productID)=>{
			PurchaseSuccess(productID,i);
		},
		PurchaseFailed);
	}

	public void UpdateMaterialsForPurchase(int index){
		ChildMaterialModifier.ChangeChildMaterialColour (containers [index].transform, Color.white);
	}

	public void Select(int current){
		// Applies the skin, moves the game to the SOR state and stores the index as
		// "LastCharacter".
		PlayerController.instance.SetSkin(current);
		GameController.currentState = GameStates.SOR;
		UIHandler.instance.UpdateUI();
		PlayerPrefs.SetInt("LastCharacter", current);
		AudioController.Play("Select");
		PlayerPrefs.Save();
	}

	void EnableAndDisableButton(PLAYSIDEBUTTONS a_button, bool enable)
	{
		// Only BOUNCY and ICY have panels; every other value is ignored.
		switch (a_button)
		{
			case PLAYSIDEBUTTONS.BOUNCY:
				BouncyDownload.SetActive(enable);
				break;
			case PLAYSIDEBUTTONS.ICY:
				IcyDownload.SetActive(enable);
				break;
			default:
				break;
		}
	}

	public void SetForceUpdate()
	{
		// Any value at or above the skin count makes the next Update treat the centred container
		// as new and rebuild its UI.
		current = 99999;
	}
}
