using UnityEngine;

/// <summary>
/// Skips the reward box's opening animation on the character reveal, for rewards the player has
/// already waited for (the spin wheel).
/// </summary>
public class CaltarenAnimSkip : MonoBehaviour
{
    [SerializeField]
    private Animator boxAnimator;
    [SerializeField]
    private string boxAnimState = "BoxSpin";

    /// <summary>
    /// Jumps the box animation to its end; does nothing while the reveal is not showing.
    /// </summary>
    public void SkipBitboxAnim()
    {
        if (boxAnimator != null && boxAnimator.isActiveAndEnabled)
        {
            boxAnimator.Play(boxAnimState, 0, 1f);
        }
    }
}
