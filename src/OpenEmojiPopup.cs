using UnityEngine;

public class OpenEmojiPopup : MonoBehaviour
{
    [SerializeField]
    private GameObject emojiPopup;

	// Use this for initialization
	void Start ()
    {		
	}
	
	// Update is called once per frame
	void Update ()
    {		
	}

    /// <summary>
    /// Only shows the popup; hiding it is left to the popup itself.
    /// </summary>
    public void OnPress()
    {
        emojiPopup.SetActive(true);
    }
}
