/*
 * Shows the saved high score each time the label is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetHighScore : MonoBehaviour {

	// Use this for initialization
	void OnEnable () {
        GetComponent<Text>().text = PlayerPrefs.GetInt("HighScore").ToString();
	}
}
