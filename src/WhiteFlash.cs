using UnityEngine;

/// <summary>
/// Full-screen flash over the game, played by animation state name (e.g. "FlashQuick" when a
/// player dies).
/// </summary>
[RequireComponent(typeof(Animator))]
public class WhiteFlash : MonoBehaviour
{
    public static WhiteFlash instance;

    private Animator m_anim;

    void Awake()
    {
        instance = this;
        m_anim = GetComponent<Animator>();
    }

    /// <summary>
    /// Plays the flash from its start, even if the same flash is still running.
    /// </summary>
    public void Play(string flashName)
    {
        m_anim.Play(flashName, 0, 0f);
    }
}
