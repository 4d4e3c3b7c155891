// Stand-in for the TubeRenderer script (draws a tube mesh through a list of vertices): nothing
// is drawn; it holds the vertices the rope sets.
using System;
using UnityEngine;

public class TubeRenderer : MonoBehaviour
{
    /// <summary>One ring of the tube: its centre, radius and colour.</summary>
    [Serializable]
    public class TubeVertex
    {
        public Vector3 point;
        public float radius;
        public Color color;

        public TubeVertex(Vector3 pt, float r, Color c)
        {
            point = pt;
            radius = r;
            color = c;
        }
    }

    public TubeVertex[] vertices;
}
