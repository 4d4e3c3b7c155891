/*
 * Moves a platform and carries the players standing on it. Collision callbacks keep a list of up
 * to two riders whose contact faces down. Each FixedUpdate first applies removals queued on the
 * previous step, then decides from charsNeededForMovement whether to move. It moves either by
 * curve along an axis or by stepping a disabled Animator, then passes the displacement to each
 * rider. OnDisable puts the platform back at its start and clears the riders and the movement
 * latch.
 */
using System.Collections.Generic;
using UnityEngine;

public class MovingPlatformTracker : MonoBehaviour
{
    Vector2 lastPos;
    Vector2 posDiff;
    /// <summary>
    /// A contact normal close to it means the player is on top.
    /// </summary>
    Vector2 down = new Vector2(0, -1);

    List<PlayerObject> players = new List<PlayerObject>(2);
    /// <summary>
    /// Riders to drop at the start of the next FixedUpdate; a contact before then cancels the drop.
    /// </summary>
    List<PlayerObject> clearList = new List<PlayerObject>(2);

    [SerializeField]
    private Animator m_anim;

    [SerializeField]
    private CharsNeededForMovement charsNeededForMovement;
    /// <summary>
    /// For One and Two this latches true and stays true until OnDisable; the Hold modes recompute
    /// it every step.
    /// </summary>
    bool triggerMovement = false;

    [Header("Leave Blank If Animation Controlled")]
    [SerializeField]
    private Vector2 platformMovementAxis;

    [SerializeField]
    private AnimationCurve platformMovementCurve;

    Vector2 zero = Vector2.zero;
    float movementTimer = 0;

    Vector2 startPos;

    Collider2D m_col;

    public enum CharsNeededForMovement
    {
        None,
        One,
        Two,
        OneHold,
        TwoHold,
    }

    void Awake()
    {
        lastPos = transform.position;
        startPos = transform.position;

        if(m_anim != null)
        {
            // Disabled so the animation advances only through the manual Update call in
            // FixedUpdate, and so pauses whenever movement is not triggered.
            m_anim.enabled = false;
        }

        m_col = GetComponent<Collider2D>();
    }

    void OnEnable()
    {
        lastPos = transform.position;
        startPos = transform.position;
    }

    private void OnDisable()
    {
        transform.position = startPos;
        lastPos = transform.position;
        movementTimer = 0;
        players.Clear();
        triggerMovement = false;
    }

    void FixedUpdate()
    {
        // Removals queued on the previous step are applied before riders are counted.
        for(int i = 0; i < clearList.Count; i++)
        {
            if (players.Contains(clearList[i]))
                players.Remove(clearList[i]);
        }
        clearList.Clear();

        switch (charsNeededForMovement)
        {
            case CharsNeededForMovement.None:
                if (!triggerMovement)
                {
                    triggerMovement = true;
                }
                break;
            case CharsNeededForMovement.One:
                if (!triggerMovement)
                {
                    triggerMovement = players.Count >= 1;
                }
                break;
            case CharsNeededForMovement.Two:
                if (!triggerMovement)
                {
                    triggerMovement = players.Count >= 2;
                }
                break;
            case CharsNeededForMovement.OneHold:
                triggerMovement = players.Count >= 1;
                break;
            case CharsNeededForMovement.TwoHold:
                triggerMovement = players.Count >= 2;
                break;
        }

        if (!triggerMovement)
        {
            return;
        }

        // A non-zero axis selects curve movement; the animator only runs when the axis is zero.
        // Inside FixedUpdate, Time.deltaTime returns the fixed step.
        if (platformMovementAxis != zero)
        {
            movementTimer += Time.deltaTime;

            // Example: axis (0, 3) and a curve value of 0.5 put the platform 1.5 units above its
            // start.
            transform.position = startPos + (platformMovementAxis * platformMovementCurve.Evaluate(movementTimer));
        }
        else if (m_anim != null)
        {
            m_anim.Update(Time.fixedDeltaTime);
        }

        // Displacement over this step, handed to each rider so it moves with the platform.
        posDiff = transform.position.xy() - lastPos;

        int playersCount = players.Count;
        if (playersCount > 0)
        {
            players[0].MoveTransformWithLastPos(posDiff);

            // Only the first two riders are moved. A rider that no longer touches is queued rather
            // than removed, so it still moves this step.
            if (!m_col.IsTouching(players[0].Collider))
            {
                clearList.Add(players[0]);
            }
        }

        if (playersCount > 1)
        {
            players[1].MoveTransformWithLastPos(posDiff);

            if (!m_col.IsTouching(players[1].Collider))
            {
                clearList.Add(players[1]);
            }
        }

        lastPos = transform.position;
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        PlayerObject playerObject = col.gameObject.GetPlayerScript();
        // A dot above 0.5 means the first contact normal lies within 60 degrees of (0, -1): (0,
        // -1) gives 1 and is counted, a side hit (1, 0) gives 0 and is not.
        if (playerObject != null && !players.Contains(playerObject) && Vector2.Dot(col.contacts[0].normal, down) > 0.5f)
        {
            players.Add(playerObject);
        }

        if (clearList.Contains(col.gameObject.GetPlayerScript()))
        {
            clearList.Remove(col.gameObject.GetPlayerScript());
        }
    }

    private void OnCollisionStay2D(Collision2D col)
    {
        int length = col.contacts.Length;
        // Riders are also added here, so a player whose first contact came from the side is added
        // once its contact faces down.
        if ((length > 0 && Vector2.Dot(col.contacts[0].normal, down) > 0.5f))
        {
            if (col.gameObject.GetPlayerScript() != null && !players.Contains(col.gameObject.GetPlayerScript()))
            {
                players.Add(col.gameObject.GetPlayerScript());
            }

            // Still on top, so a pending removal is cancelled.
            if (clearList.Contains(col.gameObject.GetPlayerScript()))
            {
                clearList.Remove(col.gameObject.GetPlayerScript());
            }
        }
    }

    private void OnCollisionExit2D(Collision2D col)
    {
        PlayerObject playerObject = col.gameObject.GetPlayerScript();
        if (playerObject != null)
        {
            // A leaving rider gets only the vertical part of the last displacement and is removed
            // at once rather than queued.
            posDiff.x = 0;
            playerObject.MoveTransformWithLastPos(posDiff);
            players.Remove(col.gameObject.GetPlayerScript());
        }
    }
}
