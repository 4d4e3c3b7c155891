/*
 * Plays the named animator state when a 2D collider enters this trigger. If layerName is set, it
 * plays only when the entering object's layer name matches.
 */
using UnityEngine;

public class PlayAnimOnTrigger : MonoBehaviour
{
    [SerializeField]
    private Animator anim;

    [SerializeField]
    private string animName;

    [Header("Optional")]
    [SerializeField]
    private string layerName;

    void OnTriggerEnter2D(Collider2D col)
    {
        if (string.IsNullOrEmpty(layerName))
            anim.Play(animName);
        else if (LayerMask.LayerToName(col.gameObject.layer) == layerName)
            anim.Play(animName);
    }
}
