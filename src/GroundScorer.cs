using System.Collections.Generic;
using UnityEngine;
using Stats;

/// <summary>
/// A platform that awards points once when landed on. The falling and tipping types then shake and
/// drop.
/// </summary>
public class GroundScorer : MonoBehaviour
{
    bool PointHasBeenGiven = false;
    [HideInInspector]
    public float xSize;
    public int groundID;
    public groundType myType;
    public float tippingTime;
    public float fallingTime;
    float eventTimer = 0f;
    float currentTimer = 0f;
    float checkTimer = 1f;

    Rigidbody2D m_rigidBody;
    Collider2D col;
    Vector3 rotationPoint;
    Vector3 startPos;
    Transform startParent;
    Vector3 startLocalPos;
    Quaternion startLocalRot;
    GameObject cameraObj;

    public int coinChance;
    public GameObject Coin;
    GameObject myCoinObj;
    List<Material[]> childMats = new List<Material[]>();
    Renderer[] childRenderers;
    float flashTimer = 0f;
    bool flashCleanup = false;

    // Use this for initialization
    void Start()
    {
        // Kept so that a platform handed back by the pool is laid again as it was placed.
        startParent = transform.parent;
        startLocalPos = transform.localPosition;
        startLocalRot = transform.localRotation;

        //Get our mats and the children renderers to check when we have been hit
        childRenderers = GetComponentsInChildren<MeshRenderer>();
        foreach(Renderer rend in childRenderers)
        {
            childMats.Add(rend.materials);
        }

        //Get the rigibody to manipulate it
        m_rigidBody = GetComponent<Rigidbody2D>();
        col = GetComponentInChildren<Collider2D>();
        xSize = col.bounds.size.x;

        //Find the rotation point
        rotationPoint = col.bounds.center - new Vector3(0,col.bounds.extents.y, 0);

        cameraObj = Camera.main.gameObject;

        if (Coin)
        {
            // Range returns 0–99, so a coinChance of 30 gives 30%. 0 never spawns a coin and 100
            // always does.
            int chance = Random.Range(0, 100);
            if(chance < coinChance)
            {
                myCoinObj = PoolManager.GetGameObject(GameController.instance.PlatformCoin);
                // The pooled coin copies the placeholder's transform before the placeholder is
                // destroyed.
                myCoinObj.transform.SetParent(Coin.transform.parent);
                myCoinObj.transform.localPosition = Coin.transform.localPosition;
                myCoinObj.transform.localScale = GameController.instance.PlatformCoin.transform.localScale;
                myCoinObj.transform.localRotation = Coin.transform.localRotation;
                myCoinObj.SetActive(true);
                Destroy(Coin);
            }
            else
            {
                Coin.SetActive(false);
            }
        }

        // Distance-based deletion applies only outside challenge mode.
        if (ChallengeModePrefab.inst == null)
        {
            gameObject.AddComponent<PlatformDistanceDeleter>().scorer = this;
        }
    }

    // Update is called once per frame
    void Update()
    {
        // A platform that tipped out of its kit goes back into it when a new round lays the ground.
        if (transform.parent != startParent && GameController.currentState == GameStates.SOR)
        {
            transform.SetParent(startParent, false);
            LayAsPlaced();
        }

        //Check if we've been landed on, if we have run the corutine and
        //set PointHasBeenGiven to false to break the loop
        if (PointHasBeenGiven)
        {
            // Vector3.zero marks a start position that has not been captured yet.
            if(startPos == Vector3.zero)
            {
                startPos = transform.position;
            }

            eventTimer += Time.deltaTime;

            //If the ground is either a falling or tipping ground add
            //a small delay before it falls
            switch (myType)
            {
                case groundType.FALLING:

                    if (eventTimer < fallingTime)   
                    {
                        // PingPong on eventTimer × 20 completes one side-to-side shake of ±0.2
                        // units every 0.1 seconds.
                        transform.position = Vector3.Lerp(startPos - (Vector3.right * 0.2f), startPos + (Vector3.right * 0.2f), Mathf.PingPong(eventTimer * 20, 1f));
                    }
                    else
                    {
                        //Lower the Y position in the update, keep the X and Z position
                        transform.Translate(0, -1f * Time.deltaTime, 0);
                        // The transform is moved directly, so the body's position is synced to it.
                        m_rigidBody.position = transform.position;
                    }

                    break;

                case groundType.TIPPING:

                    //In this case we are set to kinematic so that we can change the Z rotation
                    //Once our Z rotation has changed by 45 degrees or greater we turn off kinematic
                    //and allow for normal physics calculations (Due to the way unity works you cannot
                    //change the Z rotation or move the parent whilst the object is not set to kinematic
                    //that's the reason for the else block). Just means we disable normal physics calculations
                    //for the object till the tip has been completed.
                    if (m_rigidBody.isKinematic)
                    {
                        if (eventTimer < tippingTime)
                        {

                            // Rocks between −1 and +1 degrees on z with the same 0.1-second cycle.
                            transform.rotation = Quaternion.Lerp(Quaternion.Euler(new Vector3(0, 0, -1)), Quaternion.Euler(new Vector3(0, 0, 1)), Mathf.PingPong(eventTimer * 20f, 1f));
                        }
                        else
                        {
                            SetLayerRecursively(transform.parent.gameObject, LayerMask.NameToLayer("Default"));//Down the platform chain and back up to the top
                            // Detached before it becomes dynamic so it falls on its own, without
                            // the parent chunk.
                            transform.SetParent(null);
                            gameObject.layer = LayerMask.NameToLayer("Ground");
                            
                            m_rigidBody.isKinematic = false;
                        }
                    }

                    if(eventTimer > 1)
                    {
                        // eulerAngles.z lies in 0–360, so this releases the body once it has
                        // tipped past 45 degrees either way.
                        if(transform.rotation.eulerAngles.z > 45f && transform.rotation.eulerAngles.z < 360f - 45f)
                        {
                            m_rigidBody.isKinematic = false;
                        }
                    }

                    break;
            }
        }
    }

    void OnDisable()
    {
        LayAsPlaced();
    }

    /// <summary>
    /// A landed platform, hidden with its kit when the pool takes the kit back, is laid again as it
    /// was placed, so the kit plays as a new one when it is handed out again.
    /// </summary>
    void LayAsPlaced()
    {
        if (PointHasBeenGiven)
        {
            PointHasBeenGiven = false;
            eventTimer = 0f;
            startPos = Vector3.zero;
            transform.localPosition = startLocalPos;
            transform.localRotation = startLocalRot;
            m_rigidBody.isKinematic = true;
            m_rigidBody.velocity = Vector2.zero;
        }
    }

    /// <summary>
    /// Walks every descendant, not only the direct children.
    /// </summary>
    void SetLayerRecursively(GameObject obj, int layer)
    {
        obj.layer = layer;

        foreach(Transform child in obj.transform)
        {
            SetLayerRecursively(child.gameObject, layer);
        }
    }

    /// <summary>
    /// Uses our cleanup points to check if they've been passed by the character
    /// so we can continue the level
    /// </summary>
    public void Cleanup()
    {
        // The next ground spawns before this one is removed.
        GroundSpawner.instance.SpawnGround();
        if (myCoinObj)
        {
            // Unparented before recycling so destroying the platform does not take the pooled coin
            // with it.
            myCoinObj.transform.parent = null;
            PoolManager.Recycle(myCoinObj);
        }
        // A nested platform removes its whole parent chunk.
        if (transform.parent != null)
            Destroy(transform.parent.gameObject);
        else
            Destroy(gameObject);
    }

    /// <summary>
    /// Awards once per platform, and only for a groundID beyond the last block landed. lastGroundID
    /// is updated through ref either way. Example: from 3 to 6 skips two platforms, giving 100 +
    /// 150 × 2 = 400. Landing on 4 gives 100. groundID 0 gives no points but is still marked as
    /// given.
    /// </summary>
    public bool AddScore(ref int lastGroundID)
    {
        if (!PointHasBeenGiven && PlayerObject.lastBlockLanded < groundID)
        {
            PointHasBeenGiven = true;
            if(groundID != 0)
                PlayerController.instance.score += (100 + ( 150 * (groundID - (lastGroundID + 1))));
            lastGroundID = groundID;
            AudioController.Play("Complete");

            return true;
        }

        lastGroundID = groundID;

        return false;
    }
}
