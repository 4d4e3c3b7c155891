using UnityEngine;

/// <summary>
/// After the event has fired, kills both players once the timer reports done.
/// </summary>
public class KillPlayerAfterTimer : OnEvent
{
	[SerializeField]
	private Timer timer = default(Timer);

	private void Update()
	{
		if (this.hasplayed && this.timer.Update(Time.deltaTime))
		{
			// hasplayed stays set only when onceOff is on.
			PlayerController.instance.Players[0].KillBothPlayers("Time death from " + base.gameObject.name);
		}
	}
}
