/*
 * Moves a rock along a Bezier curve over timeToTraverse seconds, then disables itself; it does
 * nothing until Init supplies the curve.
 */
using UnityEngine;

public class JungleRollingRock : MonoBehaviour
{
    [SerializeField]
    private float timeToTraverse;
    private float timeTracker;

    private BezierCurve curve;

    private bool soundPlayed = false;

    public void Init(BezierCurve _curve)
    {
        curve = _curve;
        timeTracker = timeToTraverse;
    }

    private void Update()
    {
        if (curve == null)
        {
            return;
        }

        if (timeTracker <= 0)
        {
            enabled = false;
            return;
        }

        timeTracker -= Time.deltaTime;

        // The curve parameter is elapsed time over total time; with timeToTraverse 2, after 0.5 s
        // it is 0.25.
        transform.position = curve.GetPointOnCurve((timeToTraverse - timeTracker) / timeToTraverse);

        //Play the rock sound loop
        if (!soundPlayed)
        {
            // Started once, on the first moving frame.
            AudioController.Play("Boulder_lp", transform);
            soundPlayed = true;
        }
    }
}
