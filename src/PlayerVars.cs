using UnityEngine;

/// <summary>
/// The players' movement tuning in one place. The jump arc is jumpCurve: key time is the
/// horizontal distance covered and the value the height above the take-off point. jumpSpeed gives,
/// for the jump timer's current value, how far the timer moves per 1/60 s, and the jump ends when
/// the timer reaches JumpTime. Awake hands the remaining values to PlayerObject's statics.
/// </summary>
public class PlayerVars : MonoBehaviour
{
    public static PlayerVars instance;

    [Header("Jump")]
    public AnimationCurve jumpCurve = new AnimationCurve(new Keyframe(0f, 0f, 2f, 2f), new Keyframe(3f, 3f, 0f, 0f), new Keyframe(6f, 0f, -2f, -2f));
    public AnimationCurve jumpSpeed = new AnimationCurve(new Keyframe(0f, 1f / 60f, 0f, 0f), new Keyframe(1f, 1f / 60f, 0f, 0f));
    public float JumpTime = 0.6f;

    [Header("Body")]
    public float gravityModifier = 2f;
    public float playerMass = 1f;
    [Tooltip("Downward speed a player keeps when a jump ends")]
    public float releaseDropSpeed = 10f;
    [Tooltip("Share of the jump's horizontal speed kept when a jump ends")]
    public float releaseXVelocityMaintain = 0.5f;

    [Header("Surfaces")]
    public float waterFallingSpeed = 1f;
    public float waterPullingSpeed = 0.5f;
    public float vineFallSpeed = 1f;
    public float quickSandFallSpeed = 0.5f;
    public float quickSandPullSpeed = 0.2f;

    void Awake()
    {
        instance = this;

        PlayerObject.gravityModifier = gravityModifier;
        PlayerObject.playerMass = playerMass;
        PlayerObject.releaseDropSpeed = releaseDropSpeed;
        PlayerObject.releaseXVelocityMaintain = releaseXVelocityMaintain;
        PlayerObject.JumpTime = JumpTime;
        PlayerObject.waterFallingSpeed = waterFallingSpeed;
        PlayerObject.waterPullingSpeed = waterPullingSpeed;
        PlayerObject.vineFallSpeed = vineFallSpeed;
        PlayerObject.quickSandFallSpeed = quickSandFallSpeed;
        PlayerObject.quickSandPullSpeed = quickSandPullSpeed;
    }
}
