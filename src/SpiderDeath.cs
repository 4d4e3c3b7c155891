/*
 * Holds players caught in a trigger that follows a tracked object. Caught players are carried
 * along with it, and the first one held calls KillBothPlayers when the timer fires.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpiderDeath : MonoBehaviour
{

    [SerializeField] private Timer deathTimer;
    private Vector2 posDiff, lastPos;
    [SerializeField] private Collider2D m_col;
    [SerializeField] private Transform trackedObject;

    private List<PlayerObject> deadPlayers = new List<PlayerObject>();

    private Vector2 defaultOffset;

    void Awake()
    {
        defaultOffset = m_col.offset;
    }

    void OnDisable()
    {
        deadPlayers.Clear();
        deathTimer.Reset();
    }

    void OnEnable()
    {
        // Starting lastPos here keeps the first step after enabling from counting earlier
        // movement.
        lastPos = trackedObject.position;
    }

    void FixedUpdate()
    {
        posDiff = trackedObject.position.xy() - lastPos;
        Vector2 offsetDelta = posDiff;
        // The collider offset is in local units, so the movement is divided by scale: scale 2 and
        // a move of 1 shift the offset by 0.5.
        offsetDelta.x /= transform.localScale.x;
        offsetDelta.y /= transform.localScale.y;

        m_col.offset += offsetDelta;

        for (int i = 0; i < deadPlayers.Count; ++i)
        {
            deadPlayers[i].transform.position += posDiff.asVec3();
        }

        // The timer advances once a step, however many players are held.
        if (deadPlayers.Count > 0 && deathTimer.Update(Time.fixedDeltaTime))
        {
            deadPlayers[0].KillBothPlayers("Grabbed by spider");
        }

        lastPos = trackedObject.position;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (LayerMask.LayerToName(col.gameObject.layer).Equals("Player"))
        {
            PlayerObject player = col.gameObject.GetPlayerScript();
            // Each player is added and set dying only once per enable, since OnDisable clears the
            // list.
            if (deadPlayers.Contains(player) == false)
            {
                deadPlayers.Add(player);
                player.SetDying();
            }
        }
    }
}
