/*
 * Each time the object is enabled, sets the child label to Unmute when the global volume is
 * exactly 0 and to Mute otherwise.
 */
using UnityEngine;
using UnityEngine.UI;

public class MuteScript : MonoBehaviour
{
    private void OnEnable()
    {
        bool isMuted = AudioController.GetGlobalVolume() == 0.0f;

        if(isMuted)
        {
            GetComponentInChildren<Text>().text = "Unmute";
        } else
        {
            GetComponentInChildren<Text>().text = "Mute";
        }
    }
    
}
