/*
 * Sets the saved "CheckPoint" value back to 0 and writes PlayerPrefs to disk at once.
 */
using UnityEngine;

public class CheckPointReset : MonoBehaviour {

	
	public void ResetCheckpoints()
	{
		PlayerPrefs.SetInt("CheckPoint", 0);
		PlayerPrefs.Save();
	}
}
