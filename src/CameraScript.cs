using UnityEngine;

/// <summary>
/// The main camera's follow. It keeps the framing it starts with around the midpoint of the two
/// players (or around a single target set by DeathCameraTarget), keeps its own z and never goes
/// below yCap. Shake adds a short random offset on top.
/// </summary>
[RequireComponent(typeof(Camera))]
public class CameraScript : MonoBehaviour
{
    public static CameraScript instance;

    /// <summary>
    /// The lowest y the camera may take; the players raise it as they start.
    /// </summary>
    public float yCap = float.MinValue;

    private Camera m_cam;
    private Vector3 startPos;
    private Vector3 followOffset;
    private Transform deathTarget;

    private Vector2 shakeDistance;
    private float shakeIntensity;
    private float shakeTime;
    private float shakeTimeLeft;
    private Vector3 lastShake;

    void Awake()
    {
        instance = this;
        m_cam = GetComponent<Camera>();
    }

    void Start()
    {
        startPos = transform.position;

        Vector3 focus;
        if (GetPlayersMidpoint(out focus))
        {
            followOffset = startPos - focus;
        }
    }

    void LateUpdate()
    {
        Vector3 pos = transform.position - lastShake;

        Vector3 focus;
        bool hasFocus;
        if (deathTarget != null)
        {
            focus = deathTarget.position;
            hasFocus = true;
        }
        else
        {
            hasFocus = GetPlayersMidpoint(out focus);
        }

        if (hasFocus)
        {
            pos.x = focus.x + followOffset.x;
            pos.y = focus.y + followOffset.y;
        }
        pos.y = Mathf.Max(pos.y, yCap);

        lastShake = Vector3.zero;
        if (shakeTimeLeft > 0f)
        {
            // The shake fades out linearly over its time.
            float strength = shakeIntensity * (shakeTimeLeft / shakeTime);
            lastShake = new Vector3(Random.Range(-1f, 1f) * shakeDistance.x, Random.Range(-1f, 1f) * shakeDistance.y, 0f) * strength;
            shakeTimeLeft -= Time.deltaTime;
        }

        transform.position = pos + lastShake;
    }

    /// <summary>
    /// Puts the camera back where it started and drops any shake or single target.
    /// </summary>
    public void Reset()
    {
        transform.position = startPos;
        deathTarget = null;
        shakeTimeLeft = 0f;
        lastShake = Vector3.zero;
    }

    /// <summary>
    /// True when the bounds overlap the orthographic view.
    /// </summary>
    public bool CheckPointInCamera(Bounds bounds)
    {
        Vector2 min, max;
        GetView(out min, out max);
        return bounds.max.x >= min.x && bounds.min.x <= max.x && bounds.max.y >= min.y && bounds.min.y <= max.y;
    }

    /// <summary>
    /// True when the transform's position is inside the orthographic view.
    /// </summary>
    public bool CheckPointInCamera(Transform point)
    {
        Vector2 min, max;
        GetView(out min, out max);
        Vector3 p = point.position;
        return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y;
    }

    /// <summary>
    /// Shakes the view for time seconds, up to distance on each axis scaled by intensity.
    /// </summary>
    public void Shake(Vector2 distance, float intensity, float time)
    {
        shakeDistance = distance;
        shakeIntensity = intensity;
        shakeTime = time;
        shakeTimeLeft = time;
    }

    /// <summary>
    /// Follows the target instead of the players; null returns to the players.
    /// </summary>
    public void DeathCameraTarget(Transform target)
    {
        deathTarget = target;
    }

    private bool GetPlayersMidpoint(out Vector3 midpoint)
    {
        midpoint = Vector3.zero;
        PlayerObject[] players = PlayerObject.players;
        if (players == null || players.Length < 2 || players[0] == null || players[1] == null)
        {
            return false;
        }

        midpoint = (players[0].transform.position + players[1].transform.position) / 2f;
        return true;
    }

    private void GetView(out Vector2 min, out Vector2 max)
    {
        float halfHeight = m_cam.orthographicSize;
        float halfWidth = Screen.height > 0 ? halfHeight * Screen.width / Screen.height : halfHeight;
        Vector2 centre = transform.position;
        min = centre - new Vector2(halfWidth, halfHeight);
        max = centre + new Vector2(halfWidth, halfHeight);
    }
}
