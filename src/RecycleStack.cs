using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of copies of one prefab. Recycled objects are deactivated and kept; RetrieveOrCreate
/// hands one back, or instantiates a new one when none is left. Objects destroyed while pooled
/// (for example with their parent) are skipped.
/// </summary>
public class RecycleStack
{
    private Stack<GameObject> inactiveObjects = new Stack<GameObject>();

    /// <summary>
    /// Returns an inactive pooled copy, or a new instance of the prefab, always activated.
    /// </summary>
    public GameObject RetrieveOrCreate(GameObject prefab)
    {
        GameObject obj = null;
        while (obj == null && inactiveObjects.Count > 0)
        {
            obj = inactiveObjects.Pop();
        }

        if (obj == null)
        {
            obj = Object.Instantiate(prefab);
        }

        obj.SetActive(true);
        return obj;
    }

    /// <summary>
    /// Deactivates the object and keeps it for the next RetrieveOrCreate. Recycling the same
    /// object twice keeps it once.
    /// </summary>
    public void Recycle(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        obj.SetActive(false);
        if (!inactiveObjects.Contains(obj))
        {
            inactiveObjects.Push(obj);
        }
    }

    /// <summary>
    /// Forgets every pooled object; it does not destroy them.
    /// </summary>
    public void Clear()
    {
        inactiveObjects.Clear();
    }
}
