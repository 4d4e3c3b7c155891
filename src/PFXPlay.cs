/*
 * Each time the serialized timer fires its callback, this plays the particle system, but only if
 * the camera check passes for this transform.
 */
using UnityEngine;

public class PFXPlay : MonoBehaviour
{
	private ParticleSystem pfx;

	[SerializeField]
	private Timer loopTime;

	private void Awake()
	{
		pfx = GetComponent<ParticleSystem>();
		loopTime.SetCallback(PlayPFX);
	}

	private void Update()
	{
		loopTime.Update(Time.deltaTime);
	}

	private void PlayPFX()
	{
		if (CameraScript.instance.CheckPointInCamera(transform))
		{
			pfx.Play();
		}
	}
}
