/*
 * Once per second, calls the sibling GroundScorer's Cleanup if the main camera is more than three
 * xSize widths past this object on X.
 */
using UnityEngine;

public class PlatformDistanceDeleter : MonoBehaviour
{
	public GroundScorer scorer;

	private float currentCheck;

	private float checkTimer = 1f;

	private GameObject cameraObj;

	private void Start()
	{
		currentCheck = checkTimer;
		cameraObj = Camera.main.gameObject;
		scorer = GetComponent<GroundScorer>();
	}

	private void Update()
	{
		currentCheck -= Time.deltaTime;
		if (currentCheck >= 0f)
		{
			return;
		}
		// Example: with xSize 10 and this object at x 0, Cleanup runs once the camera's x passes
		// 30.
		if (cameraObj.transform.position.x > transform.position.x + scorer.xSize * 3f)
		{
			scorer.Cleanup();
		}
		currentCheck = checkTimer;
	}
}
