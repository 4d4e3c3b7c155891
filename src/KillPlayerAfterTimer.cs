/*
 * Kills both players once its OnEvent trigger has fired and the timer reports done.
 */
using UnityEngine;

public class KillPlayerAfterTimer : OnEvent
{
	[SerializeField]
	private Timer timer;

	private void Update()
	{
		// hasplayed is only set when onceOff is enabled, so without it the timer never runs.
		if (hasplayed && timer.Update(Time.deltaTime))
		{
			PlayerController.instance.Players[0].KillBothPlayers("Time death from " + gameObject.name);
		}
	}
}
