/*
 * A rock that stays idle until its FallingRockNotifier calls SetStateActive, then spins and falls
 * straight down for fallTime seconds and stops. ResetObject puts it back at its parent's origin,
 * unhooks any previous notifier and registers with the first one found on the parent or its
 * children.
 */
using UnityEngine;

public class FallingRock : MonoBehaviour
{
	enum State
	{
		Idle,
		Falling
	};

	[SerializeField]
	private float fallTime;

	[SerializeField]
	private float fallSpeed;

	[SerializeField]
	private Rotator rotator;

	private FallingRockNotifier noti;

	private float timeTracker;
	private State state;

	/// <summary>
	/// Resets the state of FallingRock (0,0,0 position and no rotation)
	/// </summary>
	public void ResetObject()
	{
		// Unhooking first keeps a notifier from an earlier parent from triggering this rock.
		if (noti)
		{
			noti.SetFallingRock(null);
		}

		timeTracker = fallTime;
		state = State.Idle;
		
		transform.localPosition = Vector3.zero;
		rotator.transform.rotation = Quaternion.identity;
		rotator.enabled = false;

		noti = transform.parent.GetComponentInChildren<FallingRockNotifier>();
		if (noti)
		{
			noti.SetFallingRock(this);
		}
	}

	public void SetStateActive()
	{
		state = State.Falling;
		rotator.enabled = true;
		AudioController.Play("Cave_Shake");
	}

	void Update()
	{
		switch (state)
		{
			case State.Falling:
				{
					timeTracker -= Time.deltaTime;

					// After fallTime runs out, the rock stays where it stopped until ResetObject
					// refills timeTracker.
					if (timeTracker < 0.0f)
					{
						state = State.Idle;
						return;
					}

					// Straight down in world space, whatever rotation the Rotator spins.
					transform.Translate(Vector3.down * fallSpeed * Time.deltaTime, Space.World);
				}
				break;
		}
	}
}
