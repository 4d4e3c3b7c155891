/*
 * When an object that IcyUtils resolves to a player enters this trigger, that player's death
 * particles are recoloured with the configured min and max colours.
 */
using UnityEngine;

public class ChangeDeathPFXOnCollision : MonoBehaviour
{

    [SerializeField] private Color minColor;
    [SerializeField] private Color maxColor;

    private void OnTriggerEnter2D(Collider2D col)
    {
        PlayerObject player = IcyUtils.GetPlayerScript(col.gameObject);
        if(player != null)
        {
            player.RecolourDeathPFX(minColor, maxColor);
        }
    }
}
