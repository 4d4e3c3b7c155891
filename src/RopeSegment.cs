/*
 * A rope node joined to one or two neighbours through connectedTo. Init adds or configures a line,
 * a small circle collider and a Rigidbody2D, and gives non-player nodes drag, stronger gravity and
 * the "Rope" layer. Update draws the line through the neighbours' offset points and its own. Each
 * FixedUpdate, Pull pushes any neighbour that is farther than distance back toward this node, then
 * lets that neighbour pull onward. The static disableSegmentsHack is cleared by every Awake. Once
 * it is set, Update turns the component off, which also stops its FixedUpdate.
 */
using UnityEngine;

public class RopeSegment : MonoBehaviour 
{
	public Vector3 offset;

	public float drag;

	public RopeSegment[] connectedTo = new RopeSegment[2];
	
	public float distance = 0.5f;
	private float distanceSqr = 0;
	
	public float stiffnes = 0.05f;
	public float maxDistance;
	
	private LineRenderer m_lineRend;
	
	public Material lineRendMaterial;

	public Rigidbody2D m_rigidBody;

	bool hasBeenPulled = false;

	public static bool disableSegmentsHack = false;

	void Awake()
	{
        disableSegmentsHack = false;
	}

	void Start()
	{
		Init();
	}
	
	public void Init()
	{
		// A maxDistance of zero defaults to twice distance. For example, distance 0.5 gives 1.
		if(maxDistance == 0)
			maxDistance = distance * 2;

		distanceSqr = distance * distance;

		if(m_lineRend == null)
			m_lineRend = gameObject.AddComponent<LineRenderer>();

		m_lineRend.SetWidth(0.25f, 0.25f);
		m_lineRend.material = lineRendMaterial;

		// One vertex per neighbour plus this node. Update fills only the one- and two-neighbour
		// layouts.
		m_lineRend.SetVertexCount(connectedTo.Length + 1);

		CircleCollider2D ci2d = GetComponent<CircleCollider2D>();
		
		if(ci2d == null)
			ci2d = gameObject.AddComponent<CircleCollider2D>();
		
		ci2d.radius = 0.1f;
		ci2d.offset = Vector2.zero;
		
		m_rigidBody = GetComponent<Rigidbody2D>();
		
		if(m_rigidBody == null)
			m_rigidBody = gameObject.AddComponent<Rigidbody2D>();

		if(GetComponent<PlayerObject>() == null)
		{
			m_rigidBody.drag = drag;
			m_rigidBody.gravityScale = 2.5f;
			gameObject.layer = LayerMask.NameToLayer("Rope");
		}
	}
	
	void Update () 
	{
		if (GameController.PAUSE)
			return;
		if (connectedTo.Length == 2)
		{
			m_lineRend.SetPosition(0, connectedTo[0].transform.TransformPoint(connectedTo[0].offset));
            m_lineRend.SetPosition(1, transform.TransformPoint(offset));
            m_lineRend.SetPosition(2, connectedTo[1].transform.TransformPoint(connectedTo[1].offset));
		}

		if (connectedTo.Length == 1)
		{
            m_lineRend.SetPosition(0, transform.TransformPoint(offset));
            m_lineRend.SetPosition(1, connectedTo[0].transform.TransformPoint(connectedTo[0].offset));
		}

		if(disableSegmentsHack)
			enabled = false;
	}
	
	void FixedUpdate()
	{
		Pull(1);

		hasBeenPulled = false;
	}

	public bool Pull(int numPulls)
	{
		// The flag is set only on nodes in the current call chain, so a neighbour's pull back
		// toward this node returns at once and the walk moves outward along the rope.
		if(hasBeenPulled)
			return true;

		for(int i = 0; i < connectedTo.Length; ++i)
		{
            float sqrDistToConnected = ((Vector2)(connectedTo[i].transform.TransformPoint(connectedTo[i].offset) - transform.TransformPoint(offset))).sqrMagnitude;

			if(sqrDistToConnected > distanceSqr)
			{
				// This ratio is of squared distances. With distance 0.5 and a gap of 1 it is 4, so
				// dist2apply is 2.
				float errorFactor = sqrDistToConnected / distanceSqr;

				Vector2 lineVec = ((Vector2)(transform.TransformPoint(offset) - connectedTo[i].transform.TransformPoint(connectedTo[i].offset)).normalized);

				float dist2apply = distance * errorFactor;
				Vector2 forceVec = lineVec * dist2apply;
				// Weight runs from 1 to 4 as stretch beyond maxDistance grows.
				float weight = 1f + (Mathf.Clamp(Mathf.Sqrt(sqrDistToConnected) - maxDistance, 0, maxDistance) / maxDistance) * 3f;
				// Force points from the neighbour toward this node, scaled by stiffnes and weight.
				// At a gap of 1.5 with maxDistance 1 the weight is 2.5. Dividing by numPulls gives
				// nodes further down the chain less of this node's velocity.
				connectedTo[i].GetComponent<Rigidbody2D>().AddForceAtPosition((forceVec + m_rigidBody.velocity / numPulls * Time.fixedDeltaTime) * stiffnes * weight, connectedTo[i].transform.TransformPoint(connectedTo[i].offset));

				hasBeenPulled = true;

				connectedTo[i].Pull(numPulls + 1);

				hasBeenPulled = false;
			}
		}

		return true;
	}
}
