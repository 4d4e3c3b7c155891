/*
 * When the inherited event fires, restarts the named state on layer 0 from its beginning.
 */
using UnityEngine;

public class PlayAnimation : OnEvent
{
	[SerializeField]
	private Animator animator;

	[SerializeField]
	private string animationName;

	protected override void OnEventTrigger()
	{
		animator.Play(animationName, 0, 0f);
	}
}
