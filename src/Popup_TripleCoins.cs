using UnityEngine;

/// <summary>
/// The popup the end-of-round screen opens when coins were collected in the round; its contents
/// and buttons are wired in the scene.
/// </summary>
public class Popup_TripleCoins : MonoBehaviour
{
}
