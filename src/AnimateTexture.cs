using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The promo icon's image for animated and video icons. CrossPromoPopUp gives it the animation
/// data and switches it on and off; for a video it shows the video's texture in Image directly.
/// </summary>
public class AnimateTexture : MonoBehaviour
{
    public RawImage Image;

    private AnimatedTextureData textureData;

    public void InitTextureData(AnimatedTextureData data)
    {
        textureData = data;
    }

    public void Enable()
    {
        Image.enabled = true;
    }

    public void Disable()
    {
        Image.enabled = false;
    }
}
