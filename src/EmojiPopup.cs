/*
 * One speech-bubble emoji: Init attaches it under an EmojiHandler, shows the sprite with a pop-in
 * animation and schedules its fade, and ReturnToStack hands the object back to that handler's pool
 * for reuse.
 */
using UnityEngine;
using UnityEngine.UI;

public class EmojiPopup : MonoBehaviour
{
    //  Serialized Variables
    [SerializeField]
    Animator animator;

    [SerializeField]
    float idleTime;

    [SerializeField]
    Image emojiImage;

    [SerializeField]
    EmojiHandler parentEmojiHandler;

    //  Properties
    RectTransform rectTransform;

    bool active;

    //  Class Functions
    private void Awake()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }

    public void Init(Sprite _sprite, EmojiHandler _parent)
    {
        parentEmojiHandler = _parent;
        emojiImage.sprite = _sprite;
        // Passing false for worldPositionStays keeps the local layout, so the bubble sits at (0,
        // -1.5) relative to the handler.
        transform.SetParent(_parent.transform, false);

        if (rectTransform == null)
            rectTransform = GetComponent<RectTransform>();

        rectTransform.localPosition = new Vector2(0, -1.5f);
        active = true;
        animator.SetTrigger("PopIn");


        Invoke("FadeOut", idleTime);
    }

    public void FadeOut()
    {
        // The active flag makes the fade run once per Init, whether the timer fires or the handler
        // replaces the bubble early; CancelInvoke drops the pending timed call in the early case.
        if (active)
        {
            active = false;
            animator.SetTrigger("FadeOut");
            CancelInvoke("FadeOut");
        }
    }

    public void ReturnToStack()
    {
        parentEmojiHandler.ReturnEmojiToStack(gameObject);
    }
}
