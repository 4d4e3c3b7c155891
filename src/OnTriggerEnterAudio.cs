/*
 * On any 2D trigger entry, plays one named sound and stops another, without filtering by layer.
 */
using UnityEngine;

public class OnTriggerEnterAudio : MonoBehaviour
{
    public string audioToTrigger;
    public string audioToStop;

    private void OnTriggerEnter2D(Collider2D other)
    {
        AudioController.Play(audioToTrigger);
        AudioController.Stop(audioToStop);
    }
}
