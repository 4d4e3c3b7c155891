/*
 * Manages the obstacles of one level chunk. Enabling it spawns from every child spawner not
 * waiting for a trigger. Disabling it returns spawned obstacles to the pool and re-arms the
 * trigger spawners.
 */
using UnityEngine;

public class Kit : MonoBehaviour
{
    ObstacleSpawner[] obstacleSpawners;

    ObstacleTriggerSpawner[] obstacleTriggerSpawners;

    private void Awake()
    {
        // Cached once; by default inactive children are not found.
        obstacleSpawners = GetComponentsInChildren<ObstacleSpawner>();

        obstacleTriggerSpawners = GetComponentsInChildren<ObstacleTriggerSpawner>();
    }

    private void OnEnable()
    {
        for (int i = 0; i < obstacleSpawners.Length; i++)
        {
            obstacleSpawners[i].SpawnObjectIfNotTrigger();
        }
    }

    private void OnDisable()
    {
        for (int i = 0; i < obstacleSpawners.Length; i++)
        {
            // GetCurrentObstacle also clears the spawner's reference, so the next enable spawns a
            // new obstacle.
            GameObject spawnedObject = obstacleSpawners[i].GetCurrentObstacle();
            if (spawnedObject != null)
            {
                PoolManager.Recycle(spawnedObject);
            }
        }

        for (int i = 0; i < obstacleTriggerSpawners.Length; i++)
        {
            obstacleTriggerSpawners[i].ResetTriggeredState();
        }
    }
}
