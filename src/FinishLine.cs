/*
 * Wins the challenge once both players have touched this line from above or below; side hits,
 * where the contact normal's y lies within ±0.5, are ignored.
 */
using UnityEngine;

public class FinishLine : MonoBehaviour
{
    private bool hasCollidedWithPlayer1;
    private bool hasCollidedWithPlayer2;
    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.contacts[0].normal.y > 0.5f || col.contacts[0].normal.y < -0.5f)
        {
            if (col.gameObject.layer == LayerMask.NameToLayer("Player"))
            {
                // Any playerID other than 1 counts as player 2. The flags are never cleared, so
                // each player needs to touch only once, in either order.
                if (col.gameObject.GetComponent<PlayerObject>().playerID == 1)
                {
                    hasCollidedWithPlayer1 = true;
                }
                else
                {
                    hasCollidedWithPlayer2 = true;
                }
                if (hasCollidedWithPlayer1 && hasCollidedWithPlayer2 && ChallengeModePrefab.inst != null)
                {
                    ChallengeModePrefab.inst.Win();
                }
            }
        }
    }

}
