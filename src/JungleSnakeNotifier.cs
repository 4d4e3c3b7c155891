/*
 * Plays animToPlay on the parent snake when a collider enters this trigger and its layer name
 * equals the serialized layer string; other layers are ignored.
 */
using UnityEngine;

public class JungleSnakeNotifier : MonoBehaviour
{
    JungleSnake jungleSnake;

    [SerializeField]
    private string animToPlay;

    [SerializeField]
    private string layer;

    private void Awake()
    {
        jungleSnake = GetComponentInParent<JungleSnake>();
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (LayerMask.LayerToName(col.gameObject.layer) == layer)
            jungleSnake.PlayAnim(animToPlay);
    }

    public void Die()
    {

    }
}
