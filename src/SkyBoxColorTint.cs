/*
 * Per-tile pair of textures that SkyBoxTile puts on the skybox's side and top faces.
 */
using UnityEngine;

public class SkyBoxColorTint : MonoBehaviour
{
    public Texture2D SkyboxTex;
    public Texture2D SkyboxTopTex;
}
