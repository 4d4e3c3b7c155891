using UnityEngine;
using UnityEngine.UI;

public class MuteScript : MonoBehaviour
{
    private void OnEnable()
    {
        // Volume exactly 0 counts as muted.
        var value = AudioController.GetGlobalVolume() == 0.0f ? true : false;

        if(value)
        {
            GetComponentInChildren<Text>().text = "Unmute";
        } else
        {
            GetComponentInChildren<Text>().text = "Mute";
        }
    }
    
}
