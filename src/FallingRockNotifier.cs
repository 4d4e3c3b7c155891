/*
 * A trigger that starts its registered FallingRock falling when anything on the "Player" layer
 * enters it, and does nothing while no rock is set.
 */
using UnityEngine;

public class FallingRockNotifier : MonoBehaviour 
{
	private FallingRock fallingRock;

	void OnTriggerEnter2D(Collider2D col)
	{
		if (LayerMask.LayerToName(col.gameObject.layer) == "Player")
		{
			if (fallingRock)
			{
				fallingRock.SetStateActive();
			}
		}
	}

	public void SetFallingRock(FallingRock _rock)
	{
		fallingRock = _rock;
	}
}
