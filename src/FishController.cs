/*
 * A fish that patrols waypoints stored as offsets from its start position, or chases a player who
 * is within playerRadius and inside its bounds box, killing both players at close range. It aims
 * by pointing its right axis away from the target and always moving along its local -x, which
 * carries it toward that target. OnEnable records the start position and OnDisable snaps back to
 * it, so waypoints and bounds stay tied to that spot.
 */
using UnityEngine;

public class FishController : MonoBehaviour
{
    [SerializeField] private Transform[] waypoints; 
    private Vector3[] targetPositions;
    private Vector3 startPos;
    private Vector2 velocity;

    [SerializeField] private float rotationSpeed, moveSpeed;
    [SerializeField] private Transform topLeft, bottomRight;
    private int curWaypoint;

    Vector3 lookRotation;


    Vector3 topLeftVec, bottomRightVec;
    [SerializeField]
    private float frenzyMoveSpeedBoost = 1.5f;
    [SerializeField]
    private float playerRadius = 5f;

    void Awake()
    {
        startPos = transform.position;
        targetPositions = new Vector3[waypoints.Length];
        for (int i = 0; i < waypoints.Length; i++)
        {
            targetPositions[i] = waypoints[i].localPosition;
        }

        topLeftVec = topLeft.localPosition;
        bottomRightVec = bottomRight.localPosition;
    }

    private void OnEnable()
    {
        startPos = transform.position;
    }

    private void OnDisable()
    {
        transform.position = startPos;
    }

    public bool IsWithinMovementBounds(Vector2 position)
    {
        // The bounds are the topLeft and bottomRight local positions, read once in Awake, added to
        // startPos; the comparisons are strict, so a point exactly on an edge counts as outside.
        return position.x > topLeftVec.x + startPos.x && position.x < bottomRightVec.x + startPos.x && position.y < topLeftVec.y + startPos.y && position.y > bottomRightVec.y + startPos.y;
    }
    Vector3 direction = new Vector3();
    void Update()
    {
        // Returns at most one collider on the "Player" layer inside playerRadius.
        var player = Physics2D.OverlapCircle(transform.position, playerRadius, 1 << LayerMask.NameToLayer("Player"));

        if (player && IsWithinMovementBounds(player.transform.position))
        {
            // Compares squared distance with playerRadius × 0.25; with radius 5 that is 1.25, a
            // kill range of about 1.12 units.
            if (((Vector2)(player.transform.position - transform.position)).sqrMagnitude < playerRadius * 0.25f)
            {
                IcyUtils.GetPlayerScript(player.gameObject).KillBothPlayers("Eaten by swimming fish");
            }

            direction = transform.position - player.transform.position;
            direction.z = 0;
            direction.Normalize();
        }
        else
        {
            // A waypoint counts as reached when squared distance is below playerRadius; radius 5
            // means within about 2.24 units. The index then wraps from the last waypoint back to
            // 0.
            if (((Vector2)(startPos + targetPositions[curWaypoint] - transform.position)).sqrMagnitude < playerRadius * 1)
            {
                curWaypoint++;
                if (curWaypoint > targetPositions.Length - 1)
                {
                    curWaypoint = 0;
                }
            }
            direction = transform.position - (startPos + targetPositions[curWaypoint]);
            direction.z = 0;
            direction.Normalize();
            Debug.DrawLine(transform.position, startPos + targetPositions[curWaypoint]);
        }

		transform.right = direction;

        // velocity stays (-1, 0) after normalising every frame, so the fish always moves along its
        // own -x, which is the way toward the target.
        velocity += new Vector2(-1, 0);
        velocity.Normalize();
        // The speed boost applies whenever a player is in range, even when that player is outside
        // the bounds and the fish keeps patrolling.
        transform.Translate(velocity * moveSpeed * (player ? frenzyMoveSpeedBoost : 1) * Time.deltaTime, Space.Self);
    }
    private void OnDrawGizmos()
    {
        Gizmos.color = Color.white;
        Gizmos.DrawWireSphere(transform.position, playerRadius);
    }
}
