/*
 * Plays a directional reaction on the parent Animator when a Player-layer collider hits or enters
 * this object. The normalized vector from this collider's center to the player's sets the x and y
 * floats, then PlayAnim fires.
 */
using UnityEngine;

public class DirectionalAnimation : MonoBehaviour
{

    Animator m_anim;

    Collider2D m_col;
    Vector2 direction = new Vector2();

    // Use this for initialization
    void Start()
    {
        // GetComponentInParent checks this object itself first, then its parents.
        m_anim = GetComponentInParent<Animator>();
        m_col = GetComponent<Collider2D>();
    }

    void OnCollisionEnter2D(Collision2D col)
    {
        if (LayerMask.LayerToName(col.gameObject.layer).Equals("Player"))
        {
            // A player directly above gives (0, 1); one directly to the left gives (-1, 0).
            direction = col.collider.bounds.center - m_col.bounds.center;
            direction.Normalize();
            m_anim.SetFloat("x", direction.x);
            m_anim.SetFloat("y", direction.y);
            m_anim.SetTrigger("PlayAnim");
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (LayerMask.LayerToName(col.gameObject.layer).Equals("Player"))
        {
            Debug.Log("Snake Triggered");
            direction = col.bounds.center - m_col.bounds.center;
            direction.Normalize();
            m_anim.SetFloat("x", direction.x);
            m_anim.SetFloat("y", direction.y);
            m_anim.SetTrigger("PlayAnim");
        }
    }

}
