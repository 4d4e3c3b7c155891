/*
 * Spawns one pooled obstacle prefab under this transform and sets it up for its type. The prefab
 * comes from ObstacleManager by the Obstacles value, and the hidden fields carry the per-type
 * settings passed to the spawned component's Init. Kit calls SpawnObjectIfNotTrigger on enable and
 * GetCurrentObstacle on disable to recycle the obstacle. ObstacleTriggerSpawner calls SpawnObject
 * directly. RequireComponent makes Unity add a DrawHelper alongside this component.
 */
using UnityEngine;

[RequireComponent(typeof(DrawHelper))]
public class ObstacleSpawner : MonoBehaviour
{
    public Obstacles obstacle;
    /// <summary>
    /// When set, only an ObstacleTriggerSpawner spawns this obstacle.
    /// </summary>
    public bool spawnFromTrigger;

    [HideInInspector]
    public AnimationCurve jumpAnimCurve;
    [HideInInspector]
    public float jumpInterval = 1f;
    [HideInInspector]
    public float initialJumpTimeOffset = 0.25f;
    [HideInInspector]
    public bool flipOnDescent;
    [HideInInspector]
    public Transform waypointOne;
    [HideInInspector]
    public Transform waypointTwo;

    [HideInInspector]
    public BezierCurve curve;

    [HideInInspector]
    public float dragonLength = 7;
    [HideInInspector]
    public float dragonWaveHeight = 2;
    [HideInInspector]
    public float dragonWaveLength = 2;
    [HideInInspector]
    public int dragonLineSmoothess = 10;
    [HideInInspector]
    public float dragonFlyingSpeed = 10;

    /// <summary>
    /// The live obstacle; while it is set, SpawnObject does nothing, so each spawner has at most
    /// one at a time.
    /// </summary>
    GameObject currentObstacle;

    private Vector3 Zero = Vector3.zero;
    private Vector3 One = Vector3.one;

    public void SpawnObjectIfNotTrigger()
    {
        if (!spawnFromTrigger)
        {
            SpawnObject();
        }
    }

    public void SpawnObject()
    {
        if (currentObstacle != null)
        {
            return;
        }

        currentObstacle = PoolManager.GetGameObject(ObstacleManager.instance.GetObstacle((int)obstacle), transform, false);
        // Placed at the spawner's origin with unit scale so a reused pooled object keeps no
        // earlier position or scale.
        currentObstacle.transform.localPosition = Zero;
        currentObstacle.transform.localScale = One;

        switch (obstacle)
        {
            // The four jumping types share JumpingEnemy, searched in children; if none is found,
            // no setup is done.
            case Obstacles.JumpingFish:
            case Obstacles.JumpingCroc:
            case Obstacles.Fireball:
            case Obstacles.AcidFireball:
                JumpingEnemy enemy = currentObstacle.GetComponentInChildren<JumpingEnemy>();
                if (enemy)
                {
                    enemy.Init(jumpAnimCurve, flipOnDescent, jumpInterval, initialJumpTimeOffset);
                }
                break;

            case Obstacles.RollingRock:
                JungleRollingRock rock = currentObstacle.GetComponent<JungleRollingRock>();
                if (rock)
                {
                    rock.Init(curve);
                }
                break;

            case Obstacles.Porcupine:
                WaypointNav walker = currentObstacle.GetComponent<WaypointNav>();
                if (walker)
                {
                    // Passes the two waypoints to WaypointNav in the order one, two.
                    Transform[] waypoints = { waypointOne, waypointTwo };
                    walker.Init(waypoints);
                }
                break;

			case Obstacles.Eagle:
				//Ignore for now, as this is done with a baked curve
				break;
            case Obstacles.FallingCrystal:
                // ResetObject is called on every spawn, including reuse from the pool.
                FallingCrystal crystal = currentObstacle.GetComponentInChildren<FallingCrystal>();
                crystal.ResetObject();
                break;
            case Obstacles.FallingRock:
                FallingRock fallingRock = currentObstacle.GetComponentInChildren<FallingRock>();
                fallingRock.ResetObject();
                break;

            // Both dragon types get the same FlyingDragon setup from the dragon fields.
            case Obstacles.Dragon:
                FlyingDragon flyingDragon = currentObstacle.GetComponent<FlyingDragon>();
                flyingDragon.Init(dragonLength, dragonWaveHeight, dragonWaveLength, dragonLineSmoothess, dragonFlyingSpeed);
                break;
            case Obstacles.AcidDragon:
                FlyingDragon flyingAcidDragon = currentObstacle.GetComponent<FlyingDragon>();
                flyingAcidDragon.Init(dragonLength, dragonWaveHeight, dragonWaveLength, dragonLineSmoothess, dragonFlyingSpeed);
                break;
        }

        // An optional ShowWarning on the root is enabled on every spawn.
        ShowWarning warning = currentObstacle.GetComponent<ShowWarning>();
        if (warning)
        {
            warning.enabled = true;
        }
    }

    /// <summary>
    /// Hands over the obstacle and forgets it, so a second call returns null and the next
    /// SpawnObject creates a new one.
    /// </summary>
    public GameObject GetCurrentObstacle()
    {
        GameObject returnObstacle = currentObstacle;
        if (returnObstacle != null)
        {
            currentObstacle = null;
            return returnObstacle;
        }

        return null;
    }
}
