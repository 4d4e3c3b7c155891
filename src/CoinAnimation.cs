using UnityEngine;

/// <summary>
/// Sits on the coin counter's icon; GameController plays its "Pop" state whenever the coins
/// change.
/// </summary>
[RequireComponent(typeof(Animator))]
public class CoinAnimation : MonoBehaviour
{
    public static Animator m_anim;

    void Awake()
    {
        m_anim = GetComponent<Animator>();
    }
}
