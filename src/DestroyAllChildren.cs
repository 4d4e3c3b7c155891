/*
 * Destroys every child of this object; Destroy is deferred, so GetChild indices stay valid.
 */
using UnityEngine;

public class DestroyAllChildren : MonoBehaviour
{

    public void DestroyChildren()
    {
        for (int i = 0, childCount = transform.childCount; i < childCount; i++)
        {
            Destroy(transform.GetChild(i).gameObject);
        }
    }
}
