/*
 * Tilts a platform toward where players stand on it. The collision callbacks keep a list of
 * touching player transforms. FixedUpdate averages their X positions to get a target angle, and
 * turns rotationObj toward it by at most rotationSpeed degrees per second. With no players
 * touching, it eases back to level. OnEnable resets the angle and the list so a re-enabled
 * platform starts flat.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlatformWobble : MonoBehaviour
{
	[SerializeField]
	private float rotationSpeed;

	[SerializeField]
	private Transform rotationObj;

	private float maxRotationAngle = 15f;

	private int activeCollisions;

	private List<Transform> collisionObjects = new List<Transform>();

	private float colliderSize;

	private float colliderXOffset;

	private Vector3 rot;

	private void Start()
	{
		colliderSize = GetComponent<Collider2D>().bounds.size.x;
		colliderXOffset = GetComponent<Collider2D>().offset.x;
	}

	private void OnEnable()
	{
		rot.z = 0f;
		activeCollisions = 0;
		collisionObjects.Clear();
	}

	private void FixedUpdate()
	{
		if (activeCollisions > 0)
		{
			float position = 0f;
			for (int i = 0; i < activeCollisions; i++)
			{
				position += collisionObjects[i].position.x;
			}
			position /= activeCollisions;
			position -= transform.position.x + colliderXOffset;
			position += colliderSize / 2f;
			// Maps the average X to 0 at the collider's left edge and 1 at its right. Example:
			// size 4 with the player 1 right of centre gives (1 + 2) / 4 = 0.75, and Lerp then
			// gives -7.5 degrees. Lerp clamps, so positions past either edge stop at ±15.
			position /= colliderSize;
			float targetAngle = Mathf.Lerp(maxRotationAngle, -maxRotationAngle, position);
			rot.z = Mathf.MoveTowards(rot.z, targetAngle, rotationSpeed * Time.fixedDeltaTime);
			rotationObj.rotation = Quaternion.Euler(rot);
		}
		else
		{
			rot.z = Mathf.MoveTowards(rot.z, 0f, rotationSpeed * Time.fixedDeltaTime);
			rotationObj.rotation = Quaternion.Euler(rot);
		}
	}

	private void OnCollisionEnter2D(Collision2D col)
	{
		PlayerObject playerScript = IcyUtils.GetPlayerScript(col.gameObject);
		if (playerScript != null && !collisionObjects.Contains(playerScript.transform))
		{
			collisionObjects.Add(playerScript.transform);
		}
		activeCollisions = collisionObjects.Count;
	}

	private void OnCollisionExit2D(Collision2D col)
	{
		if (collisionObjects.Contains(col.transform))
		{
			collisionObjects.Remove(col.transform);
		}
		activeCollisions = collisionObjects.Count;
	}
}
