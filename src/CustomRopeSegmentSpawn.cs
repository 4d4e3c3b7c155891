/*
 * Builds a rope at Start: a chain of ropeSegments new RopeSegment objects linked between two
 * player RopeSegments, each with the same link distance, stretch limit, stiffness and line
 * material. Links go through connectedTo arrays. Created segments hold the previous link at index
 * 0 and the next at index 1, and each player holds a one-element array pointing at its end
 * segment. Init runs on every created segment after all links are set.
 */
using UnityEngine;

public class CustomRopeSegmentSpawn : MonoBehaviour
{

    public int ropeSegments;
    public float ropeLength, ropeStretchLength, stiffness, ropeDrag;
    public Vector3 offSet;
    public RopeSegment[] players;
    public Material LineRendererMaterial;

    RopeSegment[] ropeSegmentArr;

    // Use this for initialization
    void Start()
    {
        // Without two assigned players, the first two PlayerObjects found in the scene supply
        // them, so the scene needs at least two.
        if (players.Length < 2 || players[0] == null || players[1] == null)
        {
            if (players.Length < 2)
            {
                players = new RopeSegment[2];
            }
            var team = FindObjectsOfType<PlayerObject>();
            players[0] = team[0].GetComponent<RopeSegment>();
            players[1] = team[1].GetComponent<RopeSegment>();
        }
        ropeSegmentArr = new RopeSegment[ropeSegments];

        //creating first rope segment
        GameObject segmentObject = new GameObject();
        RopeSegment rS = segmentObject.AddComponent<RopeSegment>();
        // Length is split evenly: ropeLength 10 over 5 segments gives 2 per link, and
        // ropeStretchLength is divided the same way.
        rS.distance = ropeLength / ropeSegments;
        rS.maxDistance = ropeStretchLength / ropeSegments;
        rS.stiffnes = stiffness;
        rS.offset = offSet;
        rS.drag = ropeDrag;
        rS.connectedTo = new RopeSegment[2];
        rS.connectedTo[0] = players[0];
        players[0].connectedTo = new RopeSegment[1];
        players[0].connectedTo[0] = rS;
        rS.lineRendMaterial = LineRendererMaterial;
        // Segments start in a row 1.5 units above player one, stepping right by 95% of a link;
        // with links of 2 they sit at x offsets 1.9, 3.8, 5.7 and so on.
        segmentObject.transform.position = players[0].transform.position + Vector3.up * 1.5f + Vector3.right * (ropeLength / ropeSegments) * 0.95f;
        rS.Init();
        ropeSegmentArr[0] = rS;

        // Players get distance, stretch limit, stiffness and material, but not offset or drag,
        // which only the created segments receive.
        rS = players[0];            //This is player 1
        rS.distance = ropeLength / ropeSegments;
        rS.maxDistance = ropeStretchLength / ropeSegments;
        rS.stiffnes = stiffness;
        rS.lineRendMaterial = LineRendererMaterial;

        for (int t = 1; t < ropeSegments; t++)
        {
            //creating next rope segment
            segmentObject = new GameObject();
            rS = segmentObject.AddComponent<RopeSegment>();
            rS.distance = ropeLength / ropeSegments;
            rS.maxDistance = ropeStretchLength / ropeSegments;
            rS.stiffnes = stiffness;
            rS.offset = offSet;
            rS.drag = ropeDrag;
            rS.connectedTo = new RopeSegment[2];
            rS.connectedTo[0] = ropeSegmentArr[t - 1];
            ropeSegmentArr[t - 1].connectedTo[1] = rS;
            rS.lineRendMaterial = LineRendererMaterial;
            segmentObject.transform.position = players[0].transform.position + Vector3.up * 1.5f + Vector3.right * (ropeLength / ropeSegments) * (t + 1) * 0.95f;
            ropeSegmentArr[t] = rS;
        }

        //Here we manage players into the rope segment list
        ropeSegmentArr[ropeSegments - 1].connectedTo[1] = players[1];
        players[1].connectedTo = new RopeSegment[1];
        players[1].connectedTo[0] = ropeSegmentArr[ropeSegments - 1];
        rS = players[1];            //This is player 2
        rS.distance = ropeLength / ropeSegments;
        rS.maxDistance = ropeStretchLength / ropeSegments;
        rS.stiffnes = stiffness;
        rS.lineRendMaterial = LineRendererMaterial;

        // Scale and rotation are reset before Init on every segment, including the first, which
        // was also initialised earlier.
        for (int i = 0; i < ropeSegments; i++)
        {
            ropeSegmentArr[i].transform.localScale = Vector3.one;
            ropeSegmentArr[i].transform.rotation = Quaternion.identity;
            ropeSegmentArr[i].Init();
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
