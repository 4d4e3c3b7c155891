using UnityEngine;

/// <summary>
/// A Bezier curve through its control points: the first and last are the ends, the ones between
/// pull the curve towards them. The points are in this object's local space, so the curve moves
/// with it; GetPointOnCurve answers in world space.
/// </summary>
public class BezierCurve : MonoBehaviour
{
    private const int GizmoSteps = 20;

    public Vector3[] points = { Vector3.zero, new Vector3(2f, 2f, 0f), new Vector3(4f, 0f, 0f) };

    protected virtual void Start()
    {
        EnsureEnds();
    }

    protected virtual void OnValidate()
    {
        EnsureEnds();
    }

    /// <summary>
    /// The point at t from 0 (first point) to 1 (last point), by de Casteljau's construction.
    /// </summary>
    public Vector3 GetPointOnCurve(float t)
    {
        if (points == null || points.Length == 0)
        {
            return transform.position;
        }

        t = Mathf.Clamp01(t);
        Vector3[] work = (Vector3[])points.Clone();
        for (int n = work.Length - 1; n > 0; n--)
        {
            for (int i = 0; i < n; i++)
            {
                work[i] = Vector3.Lerp(work[i], work[i + 1], t);
            }
        }
        return transform.TransformPoint(work[0]);
    }

    protected virtual void OnDrawGizmos()
    {
        if (points == null || points.Length == 0)
        {
            return;
        }

        Gizmos.color = Color.white;
        Vector3 previous = GetPointOnCurve(0f);
        for (int i = 1; i <= GizmoSteps; i++)
        {
            Vector3 next = GetPointOnCurve(i / (float)GizmoSteps);
            Gizmos.DrawLine(previous, next);
            previous = next;
        }

        for (int i = 0; i < points.Length; i++)
        {
            Gizmos.DrawWireSphere(transform.TransformPoint(points[i]), 0.25f);
        }
    }

    /// <summary>
    /// A curve needs its two ends; missing ones are put at this object's origin.
    /// </summary>
    private void EnsureEnds()
    {
        if (points == null)
        {
            points = new Vector3[0];
        }
        if (points.Length < 2)
        {
            Vector3[] ends = new Vector3[2];
            points.CopyTo(ends, 0);
            points = ends;
        }
    }
}
