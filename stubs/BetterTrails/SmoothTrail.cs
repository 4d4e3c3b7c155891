// Stand-in for the trail renderer asset's SmoothTrail component: nothing is drawn; it holds
// whether the trail emits and how often it was cleared.
using UnityEngine;

namespace PigeonCoopToolkit.Effects.Trails
{
    public class TrailRenderer_Base : MonoBehaviour
    {
        /// <summary>Whether the trail lays down new points as its object moves.</summary>
        public bool Emit = true;

        /// <summary>How many times ClearSystem has run.</summary>
        public int ClearCount { get; private set; }

        /// <summary>Drops the trail drawn so far and sets whether it emits from now on.</summary>
        public void ClearSystem(bool emitState)
        {
            Emit = emitState;
            ClearCount++;
        }
    }

    public class SmoothTrail : TrailRenderer_Base
    {
    }
}
