using UnityEngine;

/// <summary>
/// Init and Awake depend on the LineRenderer that this attribute guarantees is present.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class FlyingDragon : MonoBehaviour
{
    [SerializeField]
    Transform head, tail;
    [SerializeField]
    float length, waveHeight, waveLength;
    [SerializeField][Range(1f, 64f)]
    int lineSmoothness;
    [SerializeField]
    float flyingSpeed;
    float segmentSize;

    LineRenderer m_lineRend;

    Vector3[] localPoints;
    Vector2[] colliderPoints;
    int pointsCount;

    /// <summary>
    /// The array must hold two entries. Index 0 follows the top edge of the line and index 1 the
    /// bottom edge.
    /// </summary>
    [SerializeField][Header("Two Edge Colliders, one for the top of the dragon, one for the bottom")]
    EdgeCollider2D[] edgeCols;

    /// <summary>
    /// Only the x spacing is built here, and LateUpdate recomputes the y values every frame. The
    /// line needs at least two points, because LateUpdate reads the second and second-to-last ones.
    /// </summary>
    public void Init(float a_len, float a_waveHeight, float a_waveLength, int a_smoothness, float a_flyingSpeed)
    {
        //Don't do any calculations if they're the same as the current values and the points are built
        if (localPoints != null && Mathf.Approximately(length, a_len) && Mathf.Approximately(waveHeight, a_waveHeight) && Mathf.Approximately(waveLength, a_waveLength) && Mathf.Approximately(lineSmoothness, a_smoothness) && Mathf.Approximately(flyingSpeed, a_flyingSpeed))
            return;
        gameObject.SetActive(false);

        length = a_len;
        waveHeight = a_waveHeight;
        lineSmoothness = a_smoothness;
        waveLength = a_waveLength;
        flyingSpeed = a_flyingSpeed;
        // Example: length 20, waveLength 5, smoothness 16 gives ceil(20 / 5 * 16) = 64 points.
        localPoints = new Vector3[Mathf.CeilToInt(length / waveLength * (lineSmoothness))];
        // lineSmoothness points to each wave length, so the points span the length. With
        // waveLength 5 and smoothness 16 that is 0.3125 units between points.
        segmentSize = waveLength / lineSmoothness;

        pointsCount = localPoints.Length;
        colliderPoints = new Vector2[pointsCount];
        // Set the position count before SetPositions so the renderer takes every point.
        m_lineRend.positionCount = pointsCount;
        for (int i = 0; i < pointsCount; i++)
        {
            localPoints[i].x = segmentSize * i;
            colliderPoints[i].x = localPoints[i].x;
        }

        // Half the line width up and half down puts the two colliders on the visible top and
        // bottom edges.
        edgeCols[0].offset = new Vector2(0f, m_lineRend.startWidth / 2f);
        edgeCols[1].offset = new Vector2(0f, -(m_lineRend.startWidth / 2f));

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Init uses m_lineRend, so it relies on this having run first.
    /// </summary>
    void Awake()
    {
        m_lineRend = GetComponent<LineRenderer>();
    }

    void FixedUpdate()
    {
        //Move the dragon if the game is currently playing
        if (GameController.currentState == GameStates.PLAYING || GameController.currentState == GameStates.EOR)
            transform.Translate(Vector3.left * flyingSpeed * Time.fixedDeltaTime);
    }

    void LateUpdate()
    {
        /*Iterate through all the points on the line, update the Y position of our
          points based on the length of our line, and offset every point to follow
          the line (because the Line Renderer uses world position and is scaled
          exponentially)*/
        for (int i = 0; i < pointsCount; i++)
        {
            // The object's world x is added, so the wave shifts through the body as it flies left.
            // One full sine cycle spans 2π × waveLength units.
            localPoints[i].y = Mathf.Sin((transform.position.x + localPoints[i].x) / waveLength) * waveHeight;
            colliderPoints[i].y = localPoints[i].y;
        }

        //Set the head and tails to mimic their ending sides
        head.localPosition = localPoints[0];
        // The head points away from the next point in, and the tail points away from the one
        // before it.
        head.right = -(head.localPosition - localPoints[1]).normalized;

        tail.localPosition = localPoints[pointsCount - 1];
        tail.right = (tail.localPosition - localPoints[pointsCount - 2]).normalized;

        //Set the Line to the our local points, and the Edge Colliders of the points
        m_lineRend.SetPositions(localPoints);
        // Both colliders get the same shape. Only their offsets set in Init separate them.
        edgeCols[0].points = colliderPoints;
        edgeCols[1].points = colliderPoints;
    }
}
