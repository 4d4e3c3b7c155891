/*
 * Handles Escape on the settings screen and closes one layer per press: credits first, then
 * language, then this screen itself.
 */
using UnityEngine;

public class SettingsBackButtonController : MonoBehaviour
{

    [SerializeField] private GameObject credits;
    [SerializeField] private GameObject language;


    // Use this for initialization
    void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (credits.activeInHierarchy)
            {
                // Each branch sets UIHandler.ESCConsumed to record that this press closed
                // something.
                UIHandler.ESCConsumed = true;
                credits.SetActive(false);
            }
            else if (language.activeInHierarchy)
            {
                UIHandler.ESCConsumed = true;
                language.SetActive(false);
            }
            else if(gameObject.activeInHierarchy)
            {
                UIHandler.ESCConsumed = true;
                gameObject.SetActive(false);
            }
        }
	}
}
