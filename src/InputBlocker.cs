using UnityEngine;

/// <summary>
/// Sits on the full-screen panel that swallows input while an interstitial ad shows. The panel
/// must be active when the scene loads so it can register here; it then hides itself until
/// InputBlocker.instance.SetActive(true).
/// </summary>
public class InputBlocker : MonoBehaviour
{
    public static GameObject instance;

    void Awake()
    {
        instance = gameObject;
        gameObject.SetActive(false);
    }
}
