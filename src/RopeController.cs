/*
 * Builds a rope from physics bodies at Start. It creates numRopeSegments objects on the "Rope"
 * layer, each with a Rigidbody2D and BoxCollider2D, under a new "Rope Parent". SpringJoint2Ds
 * chain them: players[0] to segment 0, each segment to the one before it, and players[1] to the
 * last segment. Every spring's distance is totalRopeLength divided by numRopeSegments. Each Update
 * threads a LineRenderer through the segments, with end vertices one unit above each player. While
 * ropeNeedsUpdate is set, Update also recomputes the spring lengths so changes to totalRopeLength
 * take effect.
 */
using UnityEngine;

public class RopeController : MonoBehaviour
{
	public int numRopeSegments;
	public float totalRopeLength;

	public float ropeMass;
	public float ropeLinearDrag;

	public float ropeFrequency;

	private GameObject[] ropeSegments;

    /// <summary>
    /// Needs two entries. Update reads back the first SpringJoint2D on each player, which is the
    /// one added in Start only if the player had none before.
    /// </summary>
    public Rigidbody2D[] players;

	LineRenderer m_lineRend;

	GameObject ropeParent;

	public bool ropeNeedsUpdate = false;

	void Start ()
	{
		ropeParent = new GameObject();
		ropeParent.name = "Rope Parent";

		m_lineRend = ropeParent.AddComponent<LineRenderer>();

		ropeSegments = new GameObject[numRopeSegments];
		ropeSegments[0] = new GameObject();
		ropeSegments[0].layer = LayerMask.NameToLayer("Rope");
        // Every segment starts at x 0, at players[0]'s height and depth, and the springs spread
        // them out once physics runs.
        ropeSegments[0].transform.position = new Vector3( 0, players[0].transform.position.y, players[0].transform.position.z );

		Rigidbody2D rb2d;
		rb2d = ropeSegments[0].AddComponent<Rigidbody2D>();

		rb2d.drag = ropeLinearDrag;
		rb2d.mass = ropeMass;

		BoxCollider2D box2d;
		box2d = ropeSegments[0].AddComponent<BoxCollider2D>();
        // The first segment's collider is half the height of the others.
        box2d.size = new Vector2( 0.25f, 0.5f );
        box2d.offset = new Vector2( 0, 0.5f );

		SpringJoint2D spring2D;
        spring2D = players[0].gameObject.AddComponent<SpringJoint2D>();
		spring2D.autoConfigureDistance = false;
        spring2D.autoConfigureConnectedAnchor = false;
        // For example, totalRopeLength 10 over 5 segments gives each spring a distance of 2.
        spring2D.distance = totalRopeLength / numRopeSegments;
		// The attach point is 1.25 above the player's origin in the player's local space.
		spring2D.anchor = new Vector2(0, 1.25f);
        spring2D.connectedAnchor = new Vector2( 0, 0 );
		spring2D.frequency = ropeFrequency;
        spring2D.connectedBody = ropeSegments[0].GetComponent<Rigidbody2D>();

		ropeSegments[0].transform.SetParent(ropeParent.transform);

		ropeSegments[0].name = "Rope Segment (0)";

		// numRopeSegments must be at least 1, or indexing segment 0 above already fails.
		for(int i = 1; i < numRopeSegments; ++i)
		{
			ropeSegments[i] = new GameObject();
			ropeSegments[i].layer = LayerMask.NameToLayer("Rope");
            ropeSegments[i].transform.position = new Vector3(0, players[0].transform.position.y, players[0].transform.position.z);

			rb2d = ropeSegments[i].AddComponent<Rigidbody2D>();

			rb2d.mass = ropeMass;
			rb2d.drag = ropeLinearDrag;

			box2d = ropeSegments[i].AddComponent<BoxCollider2D>();

            box2d.size = new Vector2( 0.25f, 1f );
            box2d.offset = new Vector2( 0, 0.5f );

			spring2D = ropeSegments[i].AddComponent<SpringJoint2D>();
			spring2D.autoConfigureDistance = false;
            spring2D.autoConfigureConnectedAnchor = false;
            spring2D.distance = totalRopeLength / numRopeSegments;
            spring2D.connectedAnchor = new Vector2( 0, 0 );
			spring2D.frequency = ropeFrequency;
			spring2D.connectedBody = ropeSegments[i - 1].GetComponent<Rigidbody2D>();

			ropeSegments[i].name = "Rope Segment (" + i + ")";

            ropeSegments[i].transform.SetParent(ropeParent.transform, true);
		}

		box2d = ropeSegments[numRopeSegments - 1].AddComponent<BoxCollider2D>();

		box2d.size = new Vector2( 0.25f, 1f );
        box2d.offset = new Vector2( 0, 0.5f );

        // This spring closes the chain at the last segment.
        spring2D = players[1].gameObject.AddComponent<SpringJoint2D>();
		spring2D.autoConfigureDistance = false;
        spring2D.autoConfigureConnectedAnchor = false;
        spring2D.distance = totalRopeLength / numRopeSegments;
		spring2D.anchor = new Vector2(0, 1.25f);
        spring2D.connectedAnchor = new Vector2( 0, 0 );
		spring2D.frequency = ropeFrequency;
		spring2D.connectedBody = ropeSegments[numRopeSegments - 1].GetComponent<Rigidbody2D>();
	}

	void Update()
	{
		if(ropeNeedsUpdate)
		{
            // While the flag is set, every spring takes its share of the length each frame.
            players[0].GetComponent<SpringJoint2D>().distance = totalRopeLength / numRopeSegments;
            players[1].GetComponent<SpringJoint2D>().distance = totalRopeLength / numRopeSegments;

			for(int i = 1; i < numRopeSegments; ++i)
				ropeSegments[i].GetComponent<SpringJoint2D>().distance = totalRopeLength / numRopeSegments;
		}

		m_lineRend.SetWidth(0.5f, 0.5f);

		// numRopeSegments + 2 vertices: slots 1 to n follow the segments, and slots 0 and n + 1
		// are the player ends.
		m_lineRend.SetVertexCount(numRopeSegments + 2);

        for (int i = 0; i < numRopeSegments; ++i)
			m_lineRend.SetPosition(i + 1, ropeSegments[i].transform.position);

		// While the flag is set, the two end vertices keep whatever positions they last had.
		if(!RopeSegment.disableSegmentsHack)
		{
            m_lineRend.SetPosition(numRopeSegments + 1, players[1].transform.position + Vector3.up * 1f);
            m_lineRend.SetPosition(0, players[0].transform.position + Vector3.up * 1f);
		}
	}
}
