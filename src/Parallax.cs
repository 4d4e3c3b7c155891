/*
 * Each frame, moves this object by the main camera's movement since the last frame, scaled by
 * speed, to give a parallax effect.
 */
using UnityEngine;

public class Parallax : MonoBehaviour
{
	private Transform m_cam;

	private Vector3 lastPos;

	private Vector3 difference;

	private Vector3 currentPos;

	[SerializeField]
	private Vector3 speed;

	private Vector3 startingLocalPos;

	[SerializeField]
	private bool resetOnEnable = true;

	private void Awake()
	{
		// Captured once, so OnEnable can restore the original local offset.
		startingLocalPos = transform.localPosition;
		m_cam = Camera.main.transform;
		// Seeding from the current camera position makes the first Update see zero movement, not
		// the camera's whole position.
		lastPos = m_cam.position;
	}

	private void OnEnable()
	{
		if (resetOnEnable)
		{
			transform.localPosition = startingLocalPos;
		}
		// Camera movement while disabled is not applied.
		lastPos = m_cam.position;
	}

	private void Update()
	{
		currentPos = m_cam.position;
		difference = currentPos - lastPos;
		transform.position += IcyUtils.ScaleVec(difference, speed);
		lastPos = currentPos;
	}
}
