/*
 * Forwards any 2D trigger entry, from any layer, to the croc on this object or a parent: it plays
 * animToPlay when the croc is open and sets the Close trigger otherwise.
 */
using UnityEngine;

public class JungleCrocSnappingNotifier : MonoBehaviour
{
    JungleCrocSnapping jungleCrocSnapping;

    public string animToPlay;

    private void Awake()
    {
        jungleCrocSnapping = GetComponentInParent<JungleCrocSnapping>();
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (jungleCrocSnapping.IsOpen)
        {
            jungleCrocSnapping.PlayAnim(animToPlay);
        }
        else
        {
            jungleCrocSnapping.SetTrigger("Close");
        }
    }
}
