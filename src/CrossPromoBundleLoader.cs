using UnityEngine;

/// <summary>
/// Holds the cross-promotion asset bundle (promo data, icons, videos) that CrossPromoPopUp reads.
/// No bundle means no promo popups.
/// </summary>
public class CrossPromoBundleLoader : MonoBehaviour
{
    public static CrossPromoBundleLoader inst;

    public AssetBundle currentBundle;
    /// <summary>
    /// Shows promo icons as still images even when the promo has an animation or a video.
    /// </summary>
    public bool forceStaticIcon;

    void Awake()
    {
        inst = this;
    }

    public bool CanShowPopups()
    {
        return currentBundle != null;
    }
}
