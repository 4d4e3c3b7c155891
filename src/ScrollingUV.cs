/*
 * Scrolls this renderer's main texture each frame by adding UVScrollSpeed times total game time to
 * the offset it had at Start.
 */
using UnityEngine;

public class ScrollingUV : MonoBehaviour
{
    [SerializeField]
    private Vector2 UVScrollSpeed;

    private Vector2 defaultOffset;
    private Material mat;

    private void Start()
    {
        mat = GetComponent<Renderer>().material;
        defaultOffset = mat.GetTextureOffset("_MainTex");
    }

    void Update()
    {
        mat.SetTextureOffset("_MainTex", defaultOffset + UVScrollSpeed * Time.time);
    }
}
