using UnityEngine;

/// <summary>
/// Walks back and forth along its waypoints at a steady speed, keeping its own z. It stands still
/// until Init gives it the waypoints.
/// </summary>
public class WaypointNav : MonoBehaviour
{
    [SerializeField]
    private float speed = 2f;

    private Transform[] waypoints;
    private int current;
    private int direction = 1;

    /// <summary>
    /// Starts the walk towards the first waypoint.
    /// </summary>
    public void Init(Transform[] _waypoints)
    {
        waypoints = _waypoints;
        current = 0;
        direction = 1;
    }

    void Update()
    {
        if (waypoints == null || waypoints.Length == 0 || waypoints[current] == null)
        {
            return;
        }

        Vector3 target = waypoints[current].position;
        target.z = transform.position.z;
        transform.position = Vector3.MoveTowards(transform.position, target, speed * Time.deltaTime);

        if (transform.position == target && waypoints.Length > 1)
        {
            // Turns round at either end of the list.
            if (current + direction < 0 || current + direction >= waypoints.Length)
            {
                direction = -direction;
            }
            current += direction;
        }
    }
}
