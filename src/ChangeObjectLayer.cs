/*
 * Moves a set of objects between layers. Awake records each object's starting layer in a parallel
 * array, with the same index as in objectsToChange. OnEnable restores those layers every time the
 * component is enabled. ChangeLayer puts every object on the layer named by layerToChangeTo, which
 * is looked up again on each call.
 */
using UnityEngine;

public class ChangeObjectLayer : MonoBehaviour
{
    [SerializeField] private GameObject[] objectsToChange = null;
    [SerializeField] private string layerToChangeTo;
    private int[] defaultLayers = null;

    void Awake()
    {
        defaultLayers = new int[objectsToChange.Length];
        for(int i = 0; i < objectsToChange.Length; ++i)
        {
            defaultLayers[i] = objectsToChange[i].layer;
        }
    }

    void OnEnable()
    {
        DefaultLayers();
    }

    void ChangeLayer()
    {
        for (int i = 0; i < objectsToChange.Length; ++i)
        {
            objectsToChange[i].layer = LayerMask.NameToLayer(layerToChangeTo);
        }
    }

    void DefaultLayers()
    {
        for (int i = 0; i < objectsToChange.Length; ++i)
        {
            objectsToChange[i].layer = defaultLayers[i];
        }
    }
}
