/*
 * Shows cross-promotion popups for other apps listed in a PromoDataObject from the cross-promo
 * asset bundle: a small icon, a single panel or a row of banners. A click opens a tracking link.
 * UpdateBundleInfo must run before any Show method. It attaches per-app tracking codes read from a
 * CSV in the same bundle and drops entries that cannot be shown here. Each Show method picks
 * entries at random through the weighted set, loads their sprites, animation data or video from
 * the bundle, and records those assets in loadedObjects. ClosePopup hides every window and unloads
 * what was recorded, and RemoveSmallIcon reaches it through a coroutine that waits for the video
 * to stop.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;
using UnityEngine.Analytics;

public class CrossPromoPopUp : MonoBehaviour {
	[Header("Triple Window")]
	[SerializeField] private GameObject tripleWindow = null;
	[SerializeField] private Image[] tripleImages = null;
	[Header("Panel Window")]
	[SerializeField] private GameObject panelWindow = null;
	[SerializeField] private Image panelImage = null;
	[SerializeField] private Button panelButton = null;
	[Header("Icon Window")]
	[SerializeField] private GameObject iconWindow = null;
	[SerializeField] private GameObject staticIconPanel = null;
	[SerializeField] private GameObject animatedIconPanel = null;
	[SerializeField] private Text[] gameNameTextFields = null;
	[SerializeField] private Image iconImage = null;
	[SerializeField] private AnimateTexture animatedImage = null;
	[SerializeField] private VideoPlayer videoPlayer = null;
	[SerializeField] private Button iconButton = null;

	public enum PopupTypes {
		None,
		TripleWindow,
		PanelWindow,
		Icon
	}

	/// <summary>
	/// Set by each Show method once it commits to showing, and set back to None by Awake and
	/// ClosePopup.
	/// </summary>
	public PopupTypes currentPopupType { get; private set; }

	private PromoDataObject gameDataObj;

	/// <summary>
	/// Cached from iconButton in Awake; its raycastTarget decides whether the icon takes clicks.
	/// </summary>
	private Image iconButtonImage;

	/// <summary>
	/// Set in Awake, so it holds the most recently awoken popup.
	/// </summary>
	public static CrossPromoPopUp instance = null;

	/// <summary>
	/// Every asset a Show method loads from the bundle is added here so that ClosePopup can unload
	/// it; only ClosePopup removes entries.
	/// </summary>
	private List<UnityEngine.Object> loadedObjects = new List<UnityEngine.Object>();

	void Awake() {
		instance = this;

		// Buttons receive no clicks without an EventSystem, so one with a standalone input module
		// is created when the scene has none.
		if (UnityEngine.EventSystems.EventSystem.current == null) {
			GameObject eventSystem = new GameObject();
			eventSystem.AddComponent<UnityEngine.EventSystems.EventSystem>();
			eventSystem.AddComponent<UnityEngine.EventSystems.StandaloneInputModule>();
		}

		// Loads the data only when the loader already holds a bundle; otherwise UpdateBundleInfo
		// has to be called later with the data.
		if (CrossPromoBundleLoader.inst != null && CrossPromoBundleLoader.inst.currentBundle != null) {
			UpdateBundleInfo(CrossPromoBundleLoader.inst.currentBundle.LoadAsset<PromoDataObject>("PromoData"));
		}
		currentPopupType = PopupTypes.None;

		// iconButton must carry an Image component, because the icon's clickability is toggled
		// through it.
		iconButtonImage = iconButton.GetComponent<Image>();
	}

	/// <summary>
	/// Precondition: CrossPromoBundleLoader.inst and its currentBundle must be non-null, because
	/// the CSV is loaded from that bundle even when the data object was passed in.
	/// </summary>
	public void UpdateBundleInfo(PromoDataObject _dataObj) {
		gameDataObj = _dataObj;

		TextAsset tenjinCSV = CrossPromoBundleLoader.inst.currentBundle.LoadAsset<TextAsset>("TenjinCodesAndroid.csv");

		// Codes are rebuilt from scratch on every call, so calling this again does not hit
		// duplicate keys from an earlier run.
		for (int i = 0; i < gameDataObj.adInfo.objects.Count; i++) {
			gameDataObj.adInfo.objects[i].tenjinCodes = new Dictionary<string, string>();
		}

		if (tenjinCSV) {
			// The header row names promoted apps in each column after the first, matched against
			// each entry's iOSBundleID, and every later row starts with the identifier of the app
			// doing the promoting. For example, header "id,A,B" and row "H,c1,c2" give the entry
			// whose iOSBundleID is A the code c1 under key H.
			string[] rows = tenjinCSV.text.Trim().Split('\n');

			string[] headerColumbs = rows[0].Trim().Split(',');

			for (int i = 1; i < rows.Length; i++) {
				string[] columbs = rows[i].Trim().Split(',');

				string bundleID = columbs[0];

				// A row may have no more columns than the header, or headerColumbs[f] goes out of
				// range.
				for (int f = 1; f < columbs.Length; f++) {
					string appIdentifier = headerColumbs[f];

					for (int d = 0; d < gameDataObj.adInfo.objects.Count; d++) {
						if (gameDataObj.adInfo.objects[d].iOSBundleID == appIdentifier) {
							// Dictionary.Add throws if the same row identifier appears twice for
							// one entry.
							gameDataObj.adInfo.objects[d].tenjinCodes.Add(bundleID, columbs[f].Trim());
						}
					}
				}
			}

		} else {
			// With no CSV every dictionary stays empty, so the filter below removes every entry.
			Debug.LogError("Tenjin codes not found! All titles will be disabled");
		}

		// Drops the running app itself, entries not supported on this platform, and entries with
		// no non-empty code keyed by the running app's identifier; the click listeners rely on
		// that last check when they index tenjinCodes with Application.identifier.
		int count = gameDataObj.adInfo.count;
		for (int i = 0; i < count; i++) {
			if (Application.identifier == gameDataObj.adInfo.objects[i].GetPlatformDependantBundleID()
				|| !gameDataObj.adInfo.objects[i].GetPlatformSupport()
				|| !gameDataObj.adInfo.objects[i].tenjinCodes.ContainsKey(Application.identifier)
				|| string.IsNullOrEmpty(gameDataObj.adInfo.objects[i].tenjinCodes[Application.identifier])) {
				//remove it
				gameDataObj.adInfo.RemoveAt(i);
				// RemoveAt also lowers adInfo.count and rescales the remaining weights; stepping
				// count and i back keeps the loop on the entry that shifted into slot i.
				count--;
				i--;
			}
		}
	}

	/// <summary>
	/// Returns without showing anything when the loader refuses popups or no entry is picked; an
	/// empty set makes the pick throw, and that exception is caught and logged.
	/// </summary>
	public void ShowSmallIcon() {
		if (!CrossPromoBundleLoader.inst.CanShowPopups())
			return;

		int index = 0;
		PromoData selectedPromo;
		try {
			selectedPromo = gameDataObj.adInfo.GetRandom(out index);
		} catch (IndexOutOfRangeException e) {
			Debug.LogException(e);
			return;
		} catch (ArgumentOutOfRangeException e) {
			Debug.LogException(e);
			return;
		}

		// A negative index means the draw fell past the summed weights, for example weights
		// totalling 90 and a draw of 95.
		if (index < 0) {
			Debug.LogError("No ad to show selected");
			Analytics.CustomEvent("Cross Promo No ad to show");
			return;
		}

		iconWindow.SetActive(true);
		currentPopupType = PopupTypes.Icon;

		// Uses the static sprite when forced or when the entry has neither animation nor video;
		// otherwise a video clip takes precedence over an animated texture.
		if (CrossPromoBundleLoader.inst.forceStaticIcon || (string.IsNullOrEmpty(selectedPromo.animatedIconTexture) && string.IsNullOrEmpty(selectedPromo.videoClip))) {
			Sprite loadedSprite = CrossPromoBundleLoader.inst.currentBundle.LoadAsset<Sprite>(selectedPromo.smallIconSprite);
			loadedObjects.Add(loadedSprite);

			if (animatedImage != null)
				animatedImage.Disable();
			if (iconImage != null) {
				iconImage.sprite = loadedSprite;
				iconImage.color = Color.white;
				iconImage.enabled = true;
			}
			if (staticIconPanel != null)
				staticIconPanel.SetActive(true);
			if (animatedIconPanel != null)
				animatedIconPanel.SetActive(false);
		} else if (string.IsNullOrEmpty(selectedPromo.videoClip)) {
			AnimatedTextureData loadedAnimTextData = CrossPromoBundleLoader.inst.currentBundle.LoadAsset<AnimatedTextureData>(selectedPromo.animatedIconTexture);

			loadedObjects.Add(loadedAnimTextData);

			if (animatedImage != null) {
				animatedImage.InitTextureData(loadedAnimTextData);
				animatedImage.Enable();
			}
			if (iconImage != null)
				iconImage.enabled = false;
			if (staticIconPanel != null)
				staticIconPanel.SetActive(false);
			if (animatedIconPanel != null)
				animatedIconPanel.SetActive(true);
		} else {
			VideoClip loadedVideoClip = CrossPromoBundleLoader.inst.currentBundle.LoadAsset<VideoClip>(selectedPromo.videoClip);
			loadedObjects.Add(loadedVideoClip);

			// The video is drawn into the player's target texture, which is shown through the
			// animated image's Image with full UVs; nothing plays unless both references are set.
			if (videoPlayer != null && animatedImage != null) {
				animatedImage.Disable();
				animatedImage.Image.enabled = true;
				animatedImage.Image.texture = videoPlayer.targetTexture;
				animatedImage.Image.color = Color.white;
				animatedImage.Image.uvRect = new Rect(0f, 0f, 1f, 1f);

				videoPlayer.clip = loadedVideoClip;
				videoPlayer.Play();
			}
			if (iconImage != null)
				iconImage.enabled = false;
			if (staticIconPanel != null)
				staticIconPanel.SetActive(false);
			if (animatedIconPanel != null)
				animatedIconPanel.SetActive(true);
		}

		if(gameNameTextFields != null) {
			for(int i = 0; i < gameNameTextFields.Length; i++) {
				gameNameTextFields[i].text = selectedPromo.appName;
			}
		}

		// Old listeners are cleared so repeated shows do not stack clicks; the lambda captures
		// this call's selectedPromo.
		iconButton.onClick.RemoveAllListeners();
		iconButton.onClick.AddListener(() => {
			OpenTenjin(selectedPromo.tenjinCodes[Application.identifier]);
		});
		// Makes the icon clickable again after RemoveSmallIcon turned it off.
		iconButtonImage.raycastTarget = true;
	}

	/// <summary>
	/// Position, and scale in the overload below, are applied before the show check, so they stay
	/// even when nothing is shown.
	/// </summary>
	public void ShowSmallIcon(Vector2 _position) {
		RectTransform iconTransform = iconWindow.GetComponent<RectTransform>();
		iconTransform.anchoredPosition = _position;
		ShowSmallIcon();
	}

	public void ShowSmallIcon(Vector2 _position, Vector3 _scale) {
		RectTransform iconTransform = iconWindow.GetComponent<RectTransform>();
		iconTransform.localScale = _scale;
		ShowSmallIcon(_position);
	}

	/// <summary>
	/// With forceStaticIcon set, only the static panel is hidden and the callback runs at once; the
	/// icon window stays active and the assets stay recorded until ClosePopup. Otherwise the
	/// coroutine handles removal and runs the callback after ClosePopup.
	/// </summary>
	public void RemoveSmallIcon(Action onIconRemove = null) {
		iconButton.onClick.RemoveAllListeners();
		iconButtonImage.raycastTarget = false;
		if (CrossPromoBundleLoader.inst.forceStaticIcon) {
			if(staticIconPanel != null)
				staticIconPanel.SetActive(false);

			if(onIconRemove != null)
				onIconRemove();
		} else {
			StartCoroutine(RemoveIconWhenVideoStopped(onIconRemove));
		}
	}

	/// <summary>
	/// Uses animatedImage and videoPlayer without null checks, so both must be assigned.
	/// </summary>
	private IEnumerator RemoveIconWhenVideoStopped(Action onIconRemove) {
		animatedImage.Image.enabled = false;
		animatedImage.Image.texture = null;

		videoPlayer.Stop();

		// Waits at least one frame and then until the player reports it has stopped, so ClosePopup
		// clears the clip only after playback ends.
		do {
			yield return null;
		} while (videoPlayer.isPlaying);

		yield return null;

		iconWindow.SetActive(false);

		ClosePopup();

		yield return null;

		if (onIconRemove != null)
			onIconRemove();
	}

	/// <summary>
	/// Uses the same guard and pick steps as ShowSmallIcon, then shows the entry's panel sprite in
	/// one window.
	/// </summary>
	public void ShowPromoPanel() {
		if (!CrossPromoBundleLoader.inst.CanShowPopups())
			return;

		int index = 0;
		PromoData selectedPromo;
		try {
			selectedPromo = gameDataObj.adInfo.GetRandom(out index);
		} catch (IndexOutOfRangeException e) {
			Debug.LogException(e);
			return;
		} catch (ArgumentOutOfRangeException e) {
			Debug.LogException(e);
			return;
		}

		if (index < 0) {
			Debug.LogError("No ad to show selected");
			Analytics.CustomEvent("Cross Promo No ad to show");
			return;
		}

		panelWindow.SetActive(true);
		currentPopupType = PopupTypes.PanelWindow;

		Sprite loadedSprite = CrossPromoBundleLoader.inst.currentBundle.LoadAsset<Sprite>(selectedPromo.promoPanelSprite);
		loadedObjects.Add(loadedSprite);


		panelImage.sprite = loadedSprite;
		panelImage.color = Color.white;

		panelButton.onClick.RemoveAllListeners();
		panelButton.onClick.AddListener(() => {
			OpenTenjin(selectedPromo.tenjinCodes[Application.identifier]);
		});
	}

	/// <summary>
	/// Needs at least one entry per banner image and returns early otherwise.
	/// </summary>
	public void ShowMultiPromoBanners() {
		if (!CrossPromoBundleLoader.inst.CanShowPopups())
			return;

		if (gameDataObj.adInfo.count < tripleImages.Length) {
			return;
		}

		List<PromoData> selectedAds = new List<PromoData>();

		List<int> selectedAdIndexes = new List<int>();

		int attempts = 0;

		// Each draw passes the indices already taken, so they are excluded and their weight is
		// removed from the draw range; the forced option is ignored so the banners can differ.
		// Draws that repeat an entry still count toward the limit of 50 attempts.
		while (selectedAds.Count < tripleImages.Length) {
			int index = 0;
			PromoData selectedPromo = gameDataObj.adInfo.GetRandom(out index, true, selectedAdIndexes.ToArray());
			if (index < 0) {
				Debug.LogError("No ad to show selected");
				Analytics.CustomEvent("Cross Promo No ad to show");
				return;
			}

			if (!selectedAds.Contains(selectedPromo)) {
				selectedAds.Add(selectedPromo);
				selectedAdIndexes.Add(index);
			}

			attempts++;
			if (attempts > 50) {
				break;
			}
		}

		// If fewer entries than banner images were picked within the attempt limit, nothing is
		// shown.
		if (selectedAds.Count != tripleImages.Length) {
			//something unexpected happened, return
			return;
		}

		tripleWindow.SetActive(true);
		currentPopupType = PopupTypes.TripleWindow;

		for (int i = 0; i < tripleImages.Length; i++) {
			// Each banner image must carry a Button.
			Button button = tripleImages[i].GetComponent<Button>();
			button.onClick.RemoveAllListeners();

			// The for loop's i is one variable shared by all iterations, so the entry is copied
			// per iteration; a lambda reading selectedAds[i] would see i equal to the array
			// length.
			PromoData clickedAd = selectedAds[i];
			button.onClick.AddListener(() => {
				OpenTenjin(clickedAd.tenjinCodes[Application.identifier]);
			});

			Sprite loadedSprite = CrossPromoBundleLoader.inst.currentBundle.LoadAsset<Sprite>(selectedAds[i].bannerSprite);
			loadedObjects.Add(loadedSprite);

			tripleImages[i].sprite = loadedSprite;
			tripleImages[i].color = Color.white;
		}
	}

	public void ClosePopup() {
		tripleWindow.SetActive(false);
		panelWindow.SetActive(false);
		iconWindow.SetActive(false);
		currentPopupType = PopupTypes.None;

		// Sprite and clip references are cleared before unloading so the UI no longer holds the
		// recorded assets.
		panelImage.sprite = null;
		iconImage.sprite = null;
		for (int i = 0; i < tripleImages.Length; i++) {
			tripleImages[i].sprite = null;
		}

		videoPlayer.clip = null;

		// Unloads in reverse so RemoveAt(i) never shifts entries that are still to be visited, and
		// the list ends empty.
		int loadedCount = loadedObjects.Count;
		for (int i = loadedCount - 1; i >= 0; i--) {
			Resources.UnloadAsset(loadedObjects[i]);
			loadedObjects.RemoveAt(i);
		}

		// Then frees any other assets no longer referenced and runs eight full collections.
		Resources.UnloadUnusedAssets();

		for (int i = 0; i < 8; i++) {
			GC.Collect();
		}
	}

	/// <summary>
	/// Builds an AppsFlyer link with the escaped product name as campaign, the popup type name as
	/// ad set, and _androidID as the app.
	/// </summary>
	void OpenAppsflyer(string _appleID, string _androidID, PopupTypes _popupType) {
		string url = "https://app.appsflyer.com/{APPID}?pid=CrossPromo&c={CAMPAIGN}&af_adset={ADSET}";
		url = url.Replace("{CAMPAIGN}", UnityEngine.Networking.UnityWebRequest.EscapeURL(Application.productName));
		url = url.Replace("{ADSET}", _popupType.ToString());
		url = url.Replace("{APPID}", _androidID);
		Application.OpenURL(url);
	}

	void OpenTenjin(string _tenjinCode) {
		string url = "https://track.tenjin.io/v0/click/" + _tenjinCode;

		// The advertising ID arrives in a callback that may fire later, so the URL is opened there;
		// a platform without advertising IDs never calls back, and it is opened at once.
		Application.AdvertisingIdentifierCallback openURL =
			(string advertisingId, bool trackingEnabled, string error) => {
				// url is captured by the lambda, so the advertising ID is appended as a query
				// parameter to the string that gets opened, and only when tracking is enabled.
				if (trackingEnabled)
					url += "?advertising_id=" + advertisingId;

				Debug.Log("Opening cross promo URL: " + url);

				Application.OpenURL(url);
			};

		bool requestSupported = Application.RequestAdvertisingIdentifierAsync(openURL);
		if (!requestSupported)
			openURL(null, false, null);
	}

	[System.Serializable]
	public enum PromoCSVFormat {
		AppleID,
		AndroidBundleID,
		iOSBundleID,
		BannerTexture,
		PanelTexture,
		IconTexture,
		iOSSupported,
		AndroidSupported,
		Force
	}
}
