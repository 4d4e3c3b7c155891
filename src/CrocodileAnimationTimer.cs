/*
 * Switches an animator between open and closed states with two Timer objects and changes this
 * object's layer to match. It also moves the visual with an AnimationCurve while a Player-layer
 * collider touches it. Each timer's callback plays its animation, resets the other timer and sets
 * the layer; Start resets only openTimer.
 */
using UnityEngine;

public class CrocodileAnimationTimer : MonoBehaviour
{

    [SerializeField] Timer openTimer;
    [SerializeField] Timer closeTimer;
    [SerializeField] Animator m_anim;
    [SerializeField] string openAnim;
    [SerializeField] string closeAnim;
    [SerializeField] string openLayer;
    [SerializeField] string closeLayer;
    Collider2D col;
    Vector2 defaultColliderOffset;
    /// <summary>
    /// Kept within 0..1; it rises by elapsed seconds while the player touches and falls while not,
    /// so the curve covers at most one second of contact.
    /// </summary>
    float touchingTimer = 0f;
    float startingPos;
    Vector3 currentPos;
    [SerializeField] AnimationCurve collideBobble;

    // Use this for initialization
    void Start()
    {
        openTimer.SetCallback(() =>
        {
            m_anim.Play(openAnim);
            closeTimer.Reset();
            gameObject.layer = LayerMask.NameToLayer(openLayer);
        });
        closeTimer.SetCallback(() =>
        {
            m_anim.Play(closeAnim);
            openTimer.Reset();
            gameObject.layer = LayerMask.NameToLayer(closeLayer);
        });
        openTimer.Reset();
        col = GetComponent<Collider2D>();
        currentPos = m_anim.transform.position;
        startingPos = currentPos.y;
        defaultColliderOffset = col.offset;
    }

    private void OnDisable()
    {
        currentPos.y = startingPos;
        m_anim.transform.position = currentPos;
        touchingTimer = 0f;
    }

    private void OnEnable()
    {
        currentPos = m_anim.transform.position;
        startingPos = currentPos.y;
        touchingTimer = 0f;
    }

    // Update is called once per frame
    void Update()
    {
        // Both timers advance only while no player touches, so the open/close cycle pauses while a
        // player stands here.
        if (!col.IsTouchingLayers(1 << LayerMask.NameToLayer("Player")))
        {
            touchingTimer -= Time.deltaTime;
            openTimer.Update(Time.deltaTime);
            closeTimer.Update(Time.deltaTime);
        }
        else
        {
            touchingTimer += Time.deltaTime;
        }
        touchingTimer = Mathf.Clamp01(touchingTimer);
        currentPos.y = startingPos + collideBobble.Evaluate(touchingTimer);
        // The collider offset moves opposite to the visual: a curve value of -0.2 lowers the
        // visual by 0.2 and raises the offset by 0.2.
        col.offset = defaultColliderOffset + new Vector2(0f, startingPos - currentPos.y);
        m_anim.transform.position = currentPos;
    }
}
