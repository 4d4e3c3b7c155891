/*
 * Drives a snake's Animator, shows one of its two heads at a time, and kills both players through
 * Die.
 */
using UnityEngine;

public class JungleSnake : MonoBehaviour
{
    [SerializeField]
    private Animator anim;

    [SerializeField]
    GameObject leftHead;

    [SerializeField]
    GameObject rightHead;

    /// <summary>
    /// Each toggle hides the other head, so exactly one is active after a call.
    /// </summary>
    public void LeftHeadActive()
    {
        leftHead.SetActive(true);
        rightHead.SetActive(false);
    }

    public void RightHeadActive()
    {
        leftHead.SetActive(false);
        rightHead.SetActive(true);
    }

    public void PlayAnim(string _animToPlay)
    {
        anim.Play(_animToPlay);
    }

    public void Die()
    {
        PlayerController.instance.KillBothPlayers("Killed By Snake");
        AudioController.Play("Enemy_Snake_Attack");
    }
}
