/*
 * Spawns from all listed spawners the first time a Player-layer collider enters this trigger. It
 * then stays inert until ResetTriggeredState, which Kit calls on disable.
 */
using UnityEngine;

public class ObstacleTriggerSpawner : MonoBehaviour
{
    [SerializeField]
    ObstacleSpawner[] obstacleSpawners;

    private bool triggered = false;
    
    private void OnTriggerEnter2D(Collider2D col)
    {
        if (triggered)
        {
            return;
        }

        // Other layers return without latching, so they do not use up the trigger.
        if (col.gameObject.layer != LayerMask.NameToLayer("Player"))
        {
            return;
        }

        for(int i = 0; i < obstacleSpawners.Length; i++)
        {
            obstacleSpawners[i].SpawnObject();
        }

        triggered = true;
    }

    public void ResetTriggeredState()
    {
        triggered = false;
    }
}
