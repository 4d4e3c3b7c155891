using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Handles the display of the timer on the main menu
/// </summary>
public class FPPTimer : MonoBehaviour {

    private Text timerText;
    private int FPPTimerStart;
    /// <summary>
    /// in seconds, 24hrs being 86400
    /// </summary>
    private int totalSeconds;

    // Use this for initialization
    void Start () {
        timerText = GetComponent<Text>();
        // 86400 × 2 = 172800 seconds, a 48-hour offer window.
        totalSeconds = 86400 * 2;
    }

    private void OnEnable()
    {
        // Re-read on every enable so the value stamped by FPPUI is picked up.
        FPPTimerStart = PlayerPrefs.GetInt("FPPTime");
    }

    // Update is called once per frame
    void Update () {

        int currentTime = (int)(System.DateTime.UtcNow - new System.DateTime(1970, 1, 1).ToUniversalTime()).TotalSeconds;
        // Example: started 3600 seconds ago, remaining is 169200, which displays as 47:00:00.
        int remainingTime = (totalSeconds) - (currentTime - FPPTimerStart);

        // Hours are not wrapped at 24, so the display can start at 48.
        timerText.text = (Mathf.Floor((int)remainingTime / 60 / 60)).ToString("00") + ":" + ((Mathf.Floor((int)remainingTime / 60)) % 60).ToString("00") + ":" + ((int)remainingTime % 60).ToString("00"); 
    }
}
