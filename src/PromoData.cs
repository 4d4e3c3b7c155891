/*
 * Describes one promoted app: its identifiers, platform flags, tracking codes per host app and the
 * names of its bundle assets.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class PromoData {
	[Header("Name is only used for sorting and display in editor.")]
	public string appName = "GAMENAME";

	public string iOSBundleID = "com.sysalio.APP";
	public string appleID = "#############";

	/// <summary>
	/// Filled by CrossPromoPopUp.UpdateBundleInfo and keyed by the identifier of the app showing
	/// the promo.
	/// </summary>
	public Dictionary<string,string> tenjinCodes;

	public string androidBundleID = "com.sysalio.APP";
	public bool iOS = true;
	public bool android;

	[ObjectName(typeof(Sprite))]
	public string bannerSprite;
	[ObjectName(typeof(Sprite))]
	public string promoPanelSprite;
	[ObjectName(typeof(Sprite))]
	public string smallIconSprite;

	[ObjectName(typeof(AnimatedTextureData))]
	public string animatedIconTexture;

	[ObjectName(typeof(UnityEngine.Video.VideoClip))]
	public string videoClip;

	public PromoData() {

	}

	/// <summary>
	/// Returns the Android bundle ID on every platform, and GetPlatformSupport likewise reads only
	/// the android flag.
	/// </summary>
	public string GetPlatformDependantBundleID() {
		return androidBundleID;
	}

	public string GetPlatformDependantURL() {
		return string.Empty;
	}

	public bool GetPlatformSupport() {
		return android;
	}

}

[System.Serializable]
public class PromoDataProbabilitySet : ProbabilitySet<PromoData> {
	public PromoDataProbabilitySet(PromoData _data) : base(_data) {
	}
}
