/*
 * Singleton that maps an obstacle index to its prefab from the serialized array.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObstacleManager : MonoBehaviour
{
    public static ObstacleManager instance;

    [SerializeField]
    GameObject[] obstacles;

    static Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();

    void Awake()
    {
        if (instance != null)
        {
            throw new UnityException("Trying to create multiple instances of ObstacleManager");
        }

        instance = this;
    }

    public GameObject GetObstacle(int _index)
    {
        // ObstacleSpawner passes its Obstacles value cast to int, so the array order must follow
        // that enum; an index past the end throws.
        return obstacles[_index];
    }

}
