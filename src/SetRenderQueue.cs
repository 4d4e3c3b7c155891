/*
 * On each enable, sets the render queue on the shared material of every child MeshRenderer,
 * inactive ones included, so every user of those materials is affected.
 */
using UnityEngine;

public class SetRenderQueue : MonoBehaviour
{
    [SerializeField]
    private int renderQueue;

    private void OnEnable()
    {
        MeshRenderer[] rends = GetComponentsInChildren<MeshRenderer>(true);

        for(int i = 0; i < rends.Length; ++i)
        {
            rends[i].sharedMaterial.renderQueue = renderQueue;
        }
    }
}
