/*
 * Holds a croc's open state and drives its Animator; notifier children call in to play or close
 * it, and Die kills both players.
 */
using UnityEngine;

public class JungleCrocSnapping : MonoBehaviour
{
    public bool IsOpen;

    [SerializeField]
    private Animator anim;

    /// <summary>
    /// Any value other than 1 means closed.
    /// </summary>
    public void SetOpen(int val)
    {
        IsOpen = val == 1;
    }

    public void PlayAnim(string _anim)
    {
        // While layer 0 is in Flat_Close, requested animations are ignored.
        if (anim.GetCurrentAnimatorStateInfo(0).IsName("Flat_Close"))
        {
            return;
        }

        anim.Play(_anim);
    }

    public void SetTrigger(string _trigger)
    {
        anim.SetTrigger(_trigger);
    }

    public void Die()
    {
        PlayerController.instance.KillBothPlayers("Killed By Croc");
        AudioController.Play("Enemy_Croc_Attack");
    }
}
