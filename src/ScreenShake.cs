/*
 * Passes its serialized shake distance, intensity and timer to the shared CameraScript instance's
 * Shake.
 */
using UnityEngine;

public class ScreenShake : MonoBehaviour {

	[SerializeField] private Vector2 ShakeDistance;
	[SerializeField] private float shakeIntensity;
	[SerializeField] private float shakeTimer;
	
	
	private void Shake()
	{
		CameraScript.instance.Shake(ShakeDistance, shakeIntensity, shakeTimer);
	}
}
