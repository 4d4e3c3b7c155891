using UnityEngine;

public class FallingCrystal : MonoBehaviour
{
    [SerializeField] private float fallSpeed; //The speed at which the crystal will fall
    [SerializeField] private Collider2D m_collider; //turning off a collider shouldn't disable the script
    [SerializeField] private Transform container; //the container to place pfx in (needs to be outside of this Transform or will move)
    [SerializeField] private GameObject pfxPrefab; //Prefab of the pfx to play on impact
    [SerializeField] private string audioToPlay; //Sound to make on impact
    [SerializeField] private LayerMask layer; //Layer of the sensor
    /// <summary>
    /// Delay in seconds between the impact and the script disabling itself; ResetObject sets it
    /// back to this value.
    /// </summary>
    private float currentTimeTracker = 0.5f; //this is to give the PFX time to play and finish
    private bool triggerTimer; //when this is active, start the timer before disabling this script
    private bool hasHit; //When the crystal has hit

    /// <summary>
    /// Resets the state of FallingCrystal (0,0,0 position, collider is set to active and TimeTracker is at 0.5f)
    /// </summary>
    public void ResetObject()
    {
        triggerTimer = false;
        currentTimeTracker = 0.5f;
        transform.localPosition = Vector3.zero;
        m_collider.enabled = true;
    }

    void Update()
    {
        // The crystal keeps moving down even after impact, until the script is disabled.
        transform.Translate(-Vector3.up * fallSpeed * Time.deltaTime); //Keep falling

        if (!triggerTimer)
        {
            // Looks 3 units ahead for the sensor layer; the effect is placed at that same 3-unit
            // offset below the crystal.
            if (Physics2D.Raycast(new Vector2(transform.position.x, transform.position.y), new Vector2(0, -1), 3, layer)) //if sensor hits layer (should be player)
            {
                GameObject pfx = PoolManager.GetGameObject(pfxPrefab, container, false); //play pfx
                pfx.transform.position = new Vector3(transform.position.x, transform.position.y - 3, transform.position.z);
                m_collider.enabled = false; //turn off collider (just incase it hasn't been independently from a GameObject that is enabled/disabled when pooled)
                if (audioToPlay != null)
                    AudioController.Play(audioToPlay); //play audio
                triggerTimer = true; //lets Update know when to trigger a disable
            }
        }
        else
        {
            currentTimeTracker -= Time.deltaTime;
            if (currentTimeTracker < 0)
            {
                triggerTimer = false; //reset
                // Only the script is disabled; ResetObject does not enable it again, so whoever
                // reuses the crystal must.
                enabled = false; //disable the script after audio and pfx have played
            }
        }
    }
}
