/*
 * Simulates a rope as a chain of point masses and drives a LineRenderer between two PlayerObjects.
 * PointMass steps by position difference, taking velocity as this position minus last step's, and
 * Link nudges neighbouring points toward a rest length. In Start, Rope builds the chain with both
 * ends pinned. Each FixedUpdate then copies the players' positions onto the ends, relaxes every
 * link three times, and steps every point under a ceiling at the higher player's height.
 * LateUpdate draws a straight line between the two attach points, dipped in a half-sine by the
 * slack, and can scroll the material's texture.
 */
using UnityEngine;

[System.Serializable]
public class PointMass
{
    /// <summary>
    /// Added as acceleration times deltaTime on each step, not times deltaTime squared.
    /// </summary>
    private Vector2 acceleration = new Vector2(0, -2f);
    public Vector2 position;
    private Vector2 velocity;
  
    private Vector2 positionLastFrame;
    private Vector2 velocityLastFrame;
  
    public bool pinned;
  
  
    public PointMass(Vector2 a_position, Vector2 a_velocity)
    {
        position = a_position;
        velocity = a_velocity;
    }
  
    /// <summary>
    /// The velocity given to the constructor is replaced here on the first unpinned step.
    /// positionLastFrame starts at zero, so that first velocity equals the position. Pinned points
    /// are skipped, so positions written from outside stay put.
    /// </summary>
    public void Update(float highestPlayerY)
    {
        if(!pinned)
        {
            velocity = position - positionLastFrame;

            // Clamps the point to the ceiling and flips any upward velocity. For example, a
            // velocity.y of 0.3 becomes -0.3, so the point keeps moving down.
            if(position.y > highestPlayerY)
            {
                position.y = highestPlayerY;

                if(velocity.y > 0)
                {
                    velocity.y = -velocity.y;
                }
            }

            Vector2 temp = position + velocity + acceleration * Time.deltaTime;
            positionLastFrame = position;
            position = temp;
        }
    }
}

[System.Serializable]
public class Link
{
    private PointMass a;
    private PointMass b;
  
    public float restingDistance;

    public Link(PointMass a_a, PointMass a_b, float a_restingDist)
    {
        a = a_a;
        b = a_b;

        restingDistance = a_restingDist;
    }
  
    public void Update()
    {

        Vector2 delta = a.position - b.position;
        float distance = delta.magnitude;

        // Relative error; e.g. rest 1, distance 2 gives -0.5. Two points at one place have no
        // direction to be pushed apart in.
        float errorFactor = distance > 0f ? (restingDistance - distance) / distance : 0f;

        // Both ends move by 0.6 of the error each. Rest 1 at distance 2 moves a and b 0.6 toward
        // each other, leaving them 0.8 apart. If one end is pinned, only 0.6 is corrected.
        Vector2 force = delta * 0.6f * errorFactor;

        if(!a.pinned)
            a.position += force;

        if(!b.pinned)
            b.position -= force;
    }
}

public class Rope : MonoBehaviour
{
	/// <summary>
	/// The first Rope to wake becomes the instance. A later one removes only its own component.
	/// </summary>
	public static Rope instance = null;

	public int ropeSegments;

	private float ropeLength;
	public float lineWidth;

	private TubeRenderer tubeRend;
	private GameObject[] players;

	public PointMass[] ropePoints;
	public Link[] ropeLinks;

	private int lastTime = 0;
	private int leftOverTime = 0;

	private Vector3[] ropePositions;

	private float[] ropeOffsets;

	public Vector2 ropeOffset = Vector2.zero;
	public Vector2 ropeOffset2 = Vector2.zero;

	public LineRenderer m_lineRend;

	[HideInInspector]
	public bool needsFlip;
	[HideInInspector]
	public Material currentRopeMat;

	[HideInInspector]
	public Vector2 UVScrollRate = Vector2.zero;

	Vector2 currentOffset = Vector2.zero;

	private void Awake()
	{
		if (!instance)
			instance = this;
		else
			Destroy(this);

		m_lineRend = GetComponent<LineRenderer>();
	}

	void Start()
	{
		tubeRend = GetComponent<TubeRenderer>();

		// Requires ropeSegments of at least 1, since zero makes the link array length negative.
		// The render arrays get two extra slots for the end attach points.
		ropePoints = new PointMass[ropeSegments];
		ropeLinks = new Link[ropeSegments - 1];

		ropeOffsets = new float[ropeSegments + 2];

		// Needs at least two PlayerObjects. Which one becomes players[0] follows the order
		// FindObjectsOfType returns.
		PlayerObject[] player = FindObjectsOfType<PlayerObject>();
		players = new GameObject[2];
		players[0] = player[0].gameObject;
		players[1] = player[1].gameObject;

		tubeRend.vertices = new TubeRenderer.TubeVertex[ropeSegments + 2];
		ropePositions = new Vector3[ropeSegments + 2];

		m_lineRend.SetVertexCount(ropePositions.Length);
		m_lineRend.SetWidth(lineWidth, lineWidth);

		for(int i = 0; i < ropeSegments; ++i)
		{
			tubeRend.vertices[i] =
				new TubeRenderer.TubeVertex(new Vector3(0, 10, 0), 0.25f, Color.blue);
			ropePoints[i] = new PointMass(Vector2.zero, Vector2.zero);

			if(i != 0)
				ropeLinks[i - 1] = new Link(ropePoints[i], ropePoints[i - 1], ropeLength / ropeSegments);
		}
		tubeRend.vertices[ropeSegments] =
			new TubeRenderer.TubeVertex(new Vector3(0, 10, 0), 0.25f, Color.blue);
		tubeRend.vertices[ropeSegments + 1] =
			new TubeRenderer.TubeVertex(new Vector3(0, 10, 0), 0.25f, Color.blue);

		// Both ends are pinned, so PointMass.Update leaves them where FixedUpdate writes the
		// player positions.
		ropePoints[0].pinned = true;
		ropePoints[ropeSegments - 1].pinned = true;
	}

	void FixedUpdate()
	{
		ropePoints[0].position = players[0].transform.position;
		ropePoints[ropePoints.Length - 1].position = players[1].transform.position;

		float highestPlayerY = Mathf.Max(players[0].transform.position.y, players[1].transform.position.y);

		// Three relaxation passes before integration. More passes would hold the links closer to
		// rest length.
		for(int i = 0; i < 3; ++i)
		{
			for(int j = 0; j < ropeLinks.Length; ++j)
			{
				ropeLinks[j].Update();
			}
		}

		for(int i = 0; i < ropePoints.Length; ++i)
		{
			ropePoints[i].Update(highestPlayerY);
		}
	}

	public void SetRopeMat(Material sharedMat)
	{
		// The material is copied, so the UV scrolling below changes only this rope's material.
		// currentOffset starts from the copy's offset, so call this before scrolling.
		currentRopeMat = Instantiate(sharedMat);
		m_lineRend.material = currentRopeMat;
		currentOffset = currentRopeMat.mainTextureOffset;
	}

	public void SetShouldRender(bool render)
	{
		m_lineRend.enabled = render;
	}

	public void SetRopeRenderLen(float len)
	{
		ropeLength = len;
	}

	void LateUpdate()
	{
		m_lineRend.SetWidth(lineWidth, lineWidth);


		Vector3 startpoint = Vector3.zero;
		Vector3 endpoint = Vector3.zero;

		// Attach points use each player's local up and right: ropeOffset2 for players[0] and
		// ropeOffset for players[1].
		startpoint = players[0].transform.position + players[0].transform.up * ropeOffset2.y + players[0].transform.right * ropeOffset2.x;
		endpoint = players[1].transform.position + players[1].transform.up * ropeOffset.y + players[1].transform.right * ropeOffset.x;

		// With needsFlip, the start is the player with the smaller x, and each player keeps its
		// own offset. Equal x values put players[1] at the start.
		if(needsFlip)
		{
			if(players[0].transform.position.x < players[1].transform.position.x)
			{
				startpoint = players[0].transform.position + players[0].transform.up * ropeOffset2.y + players[0].transform.right * ropeOffset2.x;
				endpoint = players[1].transform.position + players[1].transform.up * ropeOffset.y + players[1].transform.right * ropeOffset.x;
			}
			else
			{
				endpoint = players[0].transform.position + players[0].transform.up * ropeOffset2.y + players[0].transform.right * ropeOffset2.x;
				startpoint = players[1].transform.position + players[1].transform.up * ropeOffset.y + players[1].transform.right * ropeOffset.x;
			}
		}

		float actualDistance = Vector3.Distance(startpoint, endpoint);
		// The slack is never negative. For example, ropeLength 10 with ends 6 apart gives 4.
		float offsetDist = Mathf.Max(0, ropeLength - actualDistance);

		for(int i = 1; i < ropeSegments + 1; ++i)
		{
			// Inner points are spaced evenly over i / (ropeSegments + 1). Slots 0 and ropeSegments
			// + 1 are the end points, written after the loop.
			ropePositions[i].x = Mathf.Lerp(startpoint.x, endpoint.x, (float)i / (ropeSegments + 1f));
			ropePositions[i].y = Mathf.Lerp(startpoint.y, endpoint.y, (float)i / (ropeSegments + 1f));

			// t runs over (0, π), so the dip is zero near the ends and largest in the middle. With
			// 3 segments, i = 2 gives t = π/2 and sin 1, so slack 4 lowers that point by 2.
			float t = (float)i / (ropeSegments + 1f) * 180 * Mathf.Deg2Rad;
			float sin = Mathf.Sin(t);

			if (Input.GetKeyDown(KeyCode.K))
			{
				Debug.Log(sin);
			}
			
			// Each inner offset drifts by up to 0.02 per frame and stays within ±0.1.
			ropeOffsets[i] = Mathf.Clamp(ropeOffsets[i] + Random.Range(-0.02f, 0.02f), -0.1f, 0.1f);
			ropePositions[i].y -= sin * offsetDist * 0.5f;

			ropePositions[i].z = -10f;
		}

		ropePositions[0] = startpoint;
		ropePositions[0].z = -10f;

		ropePositions[ropeSegments + 1] = endpoint;
		ropePositions[ropeSegments + 1].z = -10f;

		m_lineRend.SetPositions(ropePositions);

		// Scrolling runs only for a non-zero rate. The offset accumulates across frames.
		if (UVScrollRate.sqrMagnitude != 0)
		{
			currentOffset += (UVScrollRate * Time.deltaTime);

			m_lineRend.material.SetTextureOffset("_MainTex", currentOffset);
		}
	}
}
