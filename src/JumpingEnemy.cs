/*
 * Moves an object up and down along an animation curve at fixed intervals, optionally turning it
 * upside down while it falls. Init records the start height, the start rotation and the first
 * delay. Update counts that delay down in frame time, and FixedUpdate steps the jump in physics
 * time once it reaches zero. OnDisable returns the object to its starting height and rotation.
 */
using UnityEngine;

public class JumpingEnemy : MonoBehaviour
{
    [SerializeField]
    private AnimationCurve jumpCurve;
    private float currentJumpPos;
    [SerializeField]
    private bool flipOnDescent;
    [SerializeField]
    private float jumpInterval;
    [SerializeField]
    private float initialJumpTimeOffset;
    private float timeUntilNextJump;

    private float yStart;
    private float startingRot;

    Transform m_transform;
    Vector3 pos;
    Vector3 rot;

    Vector3 zero = Vector3.zero;

    private void OnEnable()
    {
        transform.localPosition = zero;

        if (m_transform == null)
        {
            m_transform = transform;
        }
    }

    void OnDisable()
    {
        currentJumpPos = 0;
        pos.y = yStart;
        m_transform.position = (pos);

        rot.z = startingRot;
        m_transform.rotation = (Quaternion.Euler(rot));
    }


    /// <summary>
    /// Captures world position and z rotation as the rest pose that each jump offsets from.
    /// </summary>
    public void Init(AnimationCurve _animCurve, bool _flipOnDescent, float _jumpInterval, float _initialJumpTimeOffset)
    {
        initialJumpTimeOffset = _initialJumpTimeOffset;
        jumpInterval = _jumpInterval;
        timeUntilNextJump = initialJumpTimeOffset;

        yStart = transform.position.y;

        m_transform = transform;
        pos = m_transform.position;
        rot = m_transform.rotation.eulerAngles;
        startingRot = rot.z;
    }

    void Update()
    {
        // Keeps falling below zero during a jump; FixedUpdate only tests for zero or less.
        timeUntilNextJump -= Time.deltaTime;
    }

    void FixedUpdate()
    {
        if (timeUntilNextJump <= 0)
        {
            Jump();
        }
    }

    void Jump()
    {
        float yDiff = jumpCurve.Evaluate(currentJumpPos);
        currentJumpPos += Time.fixedDeltaTime;

        pos.y = yStart + yDiff;
        if (flipOnDescent)
        {
            // Compares against the position before this step, so the turn happens on the downward
            // part of the curve.
            if (pos.y - m_transform.position.y < 0)
            {
                rot.z = startingRot + 180;
            }
            else
            {
                rot.z = startingRot;
            }
            m_transform.rotation = (Quaternion.Euler(rot));
        }

        m_transform.position = (pos);

        // Past the curve's duration the jump ends and the next one waits jumpInterval. Example:
        // interval 1 and offset 0.25 start the first jump 0.25 s after Init, and each later jump 1
        // s after the previous one ends.
        if (currentJumpPos > EdUtils.Duration(jumpCurve))
        {
            timeUntilNextJump = jumpInterval;
            currentJumpPos = 0;
            rot.z = startingRot;
            m_transform.rotation = (Quaternion.Euler(rot));
        }
    }
}
