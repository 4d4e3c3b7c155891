/*
 * Plays the Animator state "BoxSpin" on this object whenever PlayAnimation is called.
 */
using UnityEngine;

public class PlayAnim : MonoBehaviour
{
	public void PlayAnimation ()
	{
        GetComponent<Animator>().Play("BoxSpin");
	}
}
