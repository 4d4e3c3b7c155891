using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A pool of platform pieces of several prefabs. It knows every object added to it (Count and the
/// indexer walk them all) and which of them are free to use (inactiveObjects). Objects are named
/// after their prefab, without "(Clone)", so a piece can be compared with the prefab it came from.
/// Pieces destroyed meanwhile (a platform removed by distance) drop out of the pool.
/// </summary>
public class RecycleList
{
    private const string CloneSuffix = "(Clone)";

    private List<GameObject> pooledObjects = new List<GameObject>();
    public List<GameObject> inactiveObjects = new List<GameObject>();

    public GameObject this[int index]
    {
        get { return pooledObjects[index]; }
    }

    /// <summary>
    /// The number of live objects; the indexer walks the same list until the next call.
    /// </summary>
    public int Count()
    {
        pooledObjects.RemoveAll(x => x == null);
        return pooledObjects.Count;
    }

    /// <summary>
    /// Places and activates a free object made from the prefab (picked at random when there are
    /// several); the prefab may also be one of the free objects itself. With none free, a new
    /// instance is made and added, and expanded is true.
    /// </summary>
    public GameObject RetrieveOrCreateRandom(GameObject prefab, Vector2 position, out bool expanded)
    {
        inactiveObjects.RemoveAll(x => x == null);

        GameObject obj = null;
        if (inactiveObjects.Contains(prefab))
        {
            obj = prefab;
        }
        else
        {
            string prefabName = BaseName(prefab.name);
            List<GameObject> matches = inactiveObjects.FindAll(x => x.name == prefabName);
            if (matches.Count > 0)
            {
                obj = matches[Random.Range(0, matches.Count)];
            }
        }

        expanded = obj == null;
        if (expanded)
        {
            obj = Object.Instantiate(prefab);
            AddUniqueObjectToPool(obj);
        }

        inactiveObjects.Remove(obj);
        obj.transform.position = position;
        obj.SetActive(true);
        return obj;
    }

    /// <summary>
    /// Adds an object that is in use; it becomes free only once recycled.
    /// </summary>
    public void AddUniqueObjectToPool(GameObject obj)
    {
        obj.name = BaseName(obj.name);
        if (!pooledObjects.Contains(obj))
        {
            pooledObjects.Add(obj);
        }
    }

    /// <summary>
    /// Deactivates the object and marks it free, adding it to the pool if it was not there. A piece
    /// destroyed meanwhile is ignored.
    /// </summary>
    public void Recycle(GameObject obj)
    {
        if (obj == null)
        {
            return;
        }

        AddUniqueObjectToPool(obj);
        obj.SetActive(false);
        if (!inactiveObjects.Contains(obj))
        {
            inactiveObjects.Add(obj);
        }
    }

    /// <summary>
    /// Takes the object out of the pool; a piece still in use is left where it is.
    /// </summary>
    public void RemoveFromPool(GameObject obj)
    {
        pooledObjects.Remove(obj);
        inactiveObjects.Remove(obj);
    }

    /// <summary>
    /// Forgets every object; it neither hides nor destroys them.
    /// </summary>
    public void Clear()
    {
        pooledObjects.Clear();
        inactiveObjects.Clear();
    }

    private static string BaseName(string name)
    {
        while (name.EndsWith(CloneSuffix))
        {
            name = name.Substring(0, name.Length - CloneSuffix.Length).TrimEnd();
        }
        return name;
    }
}
