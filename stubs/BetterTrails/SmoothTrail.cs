// Stand-in for the trail renderer asset's SmoothTrail component: nothing is drawn; it holds the
// trail's state (whether it emits, the points laid down while emitting, how often it was cleared).
using System.Collections.Generic;
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
    public class TrailRenderer_Base : MonoBehaviour
    {
        // The most points a trail keeps; the oldest go first, as an old trail fades out.
        private const int MaxPoints = 64;

        /// <summary>Whether the trail lays down new points as its object moves.</summary>
        public bool Emit = true;

        private readonly List<Vector3> points = new List<Vector3>();

        /// <summary>The points the trail holds, oldest first.</summary>
        public IReadOnlyList<Vector3> Points
        {
            get { return points; }
        }

        /// <summary>How many times ClearSystem has run.</summary>
        public int ClearCount { get; private set; }

        /// <summary>Drops every point and sets whether the trail emits from now on.</summary>
        public void ClearSystem(bool emitState)
        {
            points.Clear();
            Emit = emitState;
            ClearCount++;
        }

        protected virtual void LateUpdate()
        {
            if (!Emit)
            {
                return;
            }

            Vector3 position = transform.position;
            if (points.Count > 0 && points[points.Count - 1] == position)
            {
                return;
            }

            points.Add(position);
            if (points.Count > MaxPoints)
            {
                points.RemoveAt(0);
            }
        }
    }

    public class SmoothTrail : TrailRenderer_Base
    {
    }
}
