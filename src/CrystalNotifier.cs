/*
 * Enables the linked FallingCrystal when any collider enters this trigger, then disables itself.
 */
using UnityEngine;

public class CrystalNotifier : MonoBehaviour
{

    [SerializeField] FallingCrystal fallingCrystal;

    public void OnTriggerEnter2D(Collider2D col)
    {
        fallingCrystal.enabled = true;
        enabled = false;
    }

}
