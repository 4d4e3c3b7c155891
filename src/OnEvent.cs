/*
 * Base component that calls OnEventTrigger when Unity lifecycle or physics events occur, filtered
 * by a flags mask set in the inspector. The 3D and 2D collision and trigger messages map to the
 * same flags. With onceOff the trigger fires at most once; OnDisable clears that state when
 * shouldResetOnDisable is set. KillPlayerAfterTimer reads hasplayed to know the trigger fired.
 */
using System;
using UnityEngine;

public class OnEvent : MonoBehaviour
{
	[Flags]
	public enum AnimationTiming
	{
		Awake = 1,
		Start = 2,
		OnCollisionEnter = 4,
		OnCollisionExit = 8,
		OnTriggerEnter = 16,
		OnTriggerExit = 32,
		OnEnable = 64
	}

	[SerializeField]
	[EnumFlags]
	protected AnimationTiming animationPlayTimes;

	[SerializeField]
	private bool onceOff;

	[NonSerialized]
	public bool hasplayed;

	[SerializeField]
	private bool shouldResetOnDisable = true;

	protected virtual void OnEventTrigger()
	{
	}

	private void CheckEvent(AnimationTiming time)
	{
		// Example: a mask of Start | OnTriggerEnter is 18. For OnTriggerEnter, 18 & 16 = 16, so it
		// fires; for Awake, 18 & 1 = 0, so it does not.
		if (hasplayed || (animationPlayTimes & time) != time)
		{
			return;
		}
		if (onceOff)
		{
			hasplayed = true;
		}
		OnEventTrigger();
	}

	/// <summary>
	/// Subclasses that override these messages must call the base version, or that event is never
	/// checked.
	/// </summary>
	protected virtual void Awake()
	{
		CheckEvent(AnimationTiming.Awake);
	}

	protected virtual void Start()
	{
		CheckEvent(AnimationTiming.Start);
	}

	protected virtual void OnDisable()
	{
		if (shouldResetOnDisable)
		{
			hasplayed = false;
		}
	}

	protected virtual void OnEnable()
	{
		CheckEvent(AnimationTiming.OnEnable);
	}

	protected virtual void OnCollisionEnter(Collision col)
	{
		CheckEvent(AnimationTiming.OnCollisionEnter);
	}

	protected virtual void OnCollisionEnter2D(Collision2D col)
	{
		CheckEvent(AnimationTiming.OnCollisionEnter);
	}

	protected virtual void OnCollisionExit(Collision col)
	{
		CheckEvent(AnimationTiming.OnCollisionExit);
	}

	protected virtual void OnCollisionExit2D(Collision2D col)
	{
		CheckEvent(AnimationTiming.OnCollisionExit);
	}

	protected virtual void OnTriggerEnter(Collider other)
	{
		CheckEvent(AnimationTiming.OnTriggerEnter);
	}

	protected virtual void OnTriggerEnter2D(Collider2D other)
	{
		CheckEvent(AnimationTiming.OnTriggerEnter);
	}

	protected virtual void OnTriggerExit(Collider other)
	{
		CheckEvent(AnimationTiming.OnTriggerExit);
	}

	protected virtual void OnTriggerExit2D(Collider2D other)
	{
		CheckEvent(AnimationTiming.OnTriggerExit);
	}
}
