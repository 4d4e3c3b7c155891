/*
 * Initialises the Facebook SDK once, then reports app activation at startup and on each resume
 * from pause.
 */
using UnityEngine;
using Facebook.Unity;
using UnityEngine.SceneManagement;
public class FacebookManager : MonoBehaviour
{
    // Awake function from Unity's MonoBehavior
    void Awake()
    {
        // If an earlier instance already initialised the SDK, Init is skipped.
        if (!FB.IsInitialized)
        {
            FB.Init(OnInitComplete);
        }
        else
        {
            FB.ActivateApp();
        }
    }

    private void OnInitComplete()
    {
        if (FB.IsInitialized)
        {
            FB.ActivateApp();
        }
        else
        {
            Debug.LogError("Facebook faild to load");
        }
    }

    void OnApplicationPause(bool pauseStatus)
    {
        // A false pauseStatus means resuming; activation is sent only once init has completed.
        if (!pauseStatus)
        {
            if (FB.IsInitialized)
            {
                FB.ActivateApp();
            }
        }
    }
}
