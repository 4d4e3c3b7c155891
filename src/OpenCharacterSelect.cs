/*
 * Button handler that opens character select through UIHandler.instance.
 */
using UnityEngine;

public class OpenCharacterSelect : MonoBehaviour
{
    public void ButtonPress()
    {
        UIHandler.instance.OpenCharacterSelect();
    }
}
