/*
 * A trophy button for one emoji: it is interactable only when that emoji is unlocked, and pressing
 * it opens the shared info panel with the emoji name and unlock text.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmojiTrophy : MonoBehaviour
{
    //  Serialized Variables
    [SerializeField]
    EmojiTrophyInfo infoPanel;

    public string emojiName;

    [SerializeField]
    string unlockText;

    Button button;

    bool initialised;

    private void Awake()
    {
        if(!initialised)
            Init();
    }

    private void Init()
    {
        initialised = true;
        button = GetComponent<Button>();
        button.onClick.AddListener(() => { OnPress(); } );
    }

    // Update is called once per frame
    void Update()
    {

    }

    public void Check(bool _unlocked)
    {
        // Check can run before Awake on an inactive object, so both paths share the flag and the
        // click listener is added only once.
        if (!initialised)
            Init();
        button.interactable = _unlocked;
    }

    public void OnPress()
    {
        infoPanel.gameObject.SetActive(true);
        infoPanel.Init(emojiName, unlockText);
    }
}
