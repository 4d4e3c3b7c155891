using UnityEngine;

/// <summary>
/// An animated icon's data, loaded from the cross-promotion bundle and handed to AnimateTexture.
/// </summary>
public class AnimatedTextureData : ScriptableObject
{
}
