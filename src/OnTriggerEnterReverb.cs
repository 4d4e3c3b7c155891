/*
 * On any 2D trigger entry, blends the audio mixer to the given snapshot over transitionTime
 * seconds.
 */
using UnityEngine;
using UnityEngine.Audio;

public class OnTriggerEnterReverb : MonoBehaviour
{
    public AudioMixerSnapshot AudioSnapshotToTrigger;

    public float transitionTime = 0.3f;
    
    private void OnTriggerEnter2D(Collider2D other)
    {
        AudioSnapshotToTrigger.TransitionTo(transitionTime);
    }
}
