using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Shared pools of copies, one per prefab. A recycled copy is deactivated and goes back to the
/// pool of the prefab it was made from; it keeps its parent, so a caller that destroys that parent
/// unparents the copy first. Copies destroyed while pooled are skipped.
/// </summary>
public static class PoolManager
{
    private static Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();
    private static Dictionary<GameObject, GameObject> prefabOfCopy = new Dictionary<GameObject, GameObject>();

    /// <summary>
    /// An active copy of the prefab at the scene root.
    /// </summary>
    public static GameObject GetGameObject(GameObject prefab)
    {
        return GetGameObject(prefab, null, true);
    }

    /// <summary>
    /// An active copy of the prefab under parent (null for the root), at the world position.
    /// </summary>
    public static GameObject GetGameObject(GameObject prefab, Vector3 position, Transform parent)
    {
        GameObject obj = GetGameObject(prefab, parent, true);
        obj.transform.position = position;
        return obj;
    }

    /// <summary>
    /// An active copy of the prefab under parent, placed as Transform.SetParent places it.
    /// </summary>
    public static GameObject GetGameObject(GameObject prefab, Transform parent, bool worldPositionStays)
    {
        GameObject obj = Retrieve(prefab);
        if (obj == null)
        {
            obj = Create(prefab, parent, worldPositionStays);
        }
        else
        {
            obj.transform.SetParent(parent, worldPositionStays);
        }

        obj.SetActive(true);
        return obj;
    }

    /// <summary>
    /// Always makes a new copy under parent, even when the pool has free ones; used to fill a pool
    /// ahead of time. A missing prefab gives null.
    /// </summary>
    public static GameObject ForceCreate(GameObject prefab, Transform parent)
    {
        if (prefab == null)
        {
            return null;
        }

        return Create(prefab, parent, false);
    }

    /// <summary>
    /// Deactivates the copy and returns it to its prefab's pool. An object no pool made is only
    /// deactivated.
    /// </summary>
    public static void Recycle(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        obj.SetActive(false);

        GameObject prefab;
        if (prefabOfCopy.TryGetValue(obj, out prefab))
        {
            Stack<GameObject> pool = GetPool(prefab);
            if (!pool.Contains(obj))
            {
                pool.Push(obj);
            }
        }
    }

    private static GameObject Retrieve(GameObject prefab)
    {
        Stack<GameObject> pool = GetPool(prefab);
        while (pool.Count > 0)
        {
            GameObject obj = pool.Pop();
            if (obj != null)
            {
                return obj;
            }
            prefabOfCopy.Remove(obj);
        }
        return null;
    }

    private static GameObject Create(GameObject prefab, Transform parent, bool worldPositionStays)
    {
        GameObject obj = parent != null ? Object.Instantiate(prefab, parent, worldPositionStays) : Object.Instantiate(prefab);
        prefabOfCopy[obj] = prefab;
        return obj;
    }

    private static Stack<GameObject> GetPool(GameObject prefab)
    {
        Stack<GameObject> pool;
        if (!pools.TryGetValue(prefab, out pool))
        {
            pool = new Stack<GameObject>();
            pools.Add(prefab, pool);
        }
        return pool;
    }
}
