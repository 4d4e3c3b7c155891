using UnityEngine;

/// <summary>
/// The rope drawn between the two characters on character select, as a line through the skin's
/// preview points.
/// </summary>
[RequireComponent(typeof(LineRenderer))]
public class PreviewRope : MonoBehaviour
{
    private LineRenderer line;

    private LineRenderer Line
    {
        get
        {
            if (line == null)
            {
                line = GetComponent<LineRenderer>();
            }
            return line;
        }
    }

    public void SetMat(Material mat)
    {
        Line.material = mat;
    }

    public void SetPos(Vector3[] positions)
    {
        Line.positionCount = positions.Length;
        Line.SetPositions(positions);
    }

    public void SetWidth(float width)
    {
        Line.SetWidth(width, width);
    }
}
