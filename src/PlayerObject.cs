/*
 * Drives one of two linked characters in a turn-based jumping game. Update turns the first touch
 * into input flags and advances a state machine; FixedUpdate moves the body along a scripted arc
 * while Jumping and hands it back to physics on release. Static fields shared by both instances
 * hold tuning values, the effect pool, the players array and the landed-block count, and each
 * instance points at its partner so SetMyTurn can give the turn to one and take it from the other.
 * Collision and trigger callbacks handle landing, water, vines, quicksand and deaths, most of
 * which kill both players, and Reset restores a player after death.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PigeonCoopToolkit.Effects.Trails;

public class PlayerObject : MonoBehaviour
{
    /// <summary>
    /// These names are compared with LayerMask.LayerToName results in the collision and trigger
    /// callbacks, and are turned into bit masks through NameToLayer for the ray and box casts.
    /// </summary>
    private const string WaterCollisionLayer = "Water";
    private const string GroundCollisionLayer = "Ground";
    private const string VineCollisionLayer = "Vine";
    private const string QuickSandCollisionLayer = "Sand";
    private const string NoJumpCollisionLayer = "NoJumpCollision";
    public static float fallDistancePercentage = 0.5f;
    public static float animDistancePercentage = 0.25f;

    public PlayerStates currentState = PlayerStates.Grounded;
    public static RecycleStack textPopups = new RecycleStack();
    /// <summary>
    /// Effect pool shared by both players. Start fills it by retrieving ten copies of landingPFX
    /// and then recycling them, so later RetrieveOrCreate calls can reuse those instances.
    /// </summary>
    private static RecycleStack wallHitPFX = new RecycleStack();

    /// <summary>
    /// These tuning values are shared by both instances. Start copies gravityModifier and
    /// playerMass into the rigid body, and FixedUpdate uses releaseDropSpeed and
    /// releaseXVelocityMaintain when a jump is released. CreateJumpCurve overwrites JumpTime from
    /// PlayerVars on every jump.
    /// </summary>
    public static float gravityModifier;
    public static float playerMass;
    public static float releaseDropSpeed;
    public static float releaseXVelocityMaintain;
    public static float JumpTime;

    /// <summary>
    /// Indexed by playerID - 1, so playerID must be 1 or 2. Awake writes each instance into its
    /// slot.
    /// </summary>
    public static PlayerObject[] players = new PlayerObject[2];

    public Rigidbody2D m_rigidBody;
    /// <summary>
    /// Progress through the current jump. Jump advances it, zero tells FixedUpdate to build a new
    /// curve, and setting it to JumpTime ends the scripted arc early.
    /// </summary>
    private float currentJumpTimer = 0f;
    /// <summary>
    /// SetMyTurn sets this on the receiving player and clears it on the other.
    /// </summary>
    public bool myTurn;

    /// <summary>
    /// FixedUpdate clamps velocity.y to the range from minus the falling speed up to the pulling
    /// speed while in water or quicksand. vineFallSpeed is the world units per second a player
    /// slides down a vine.
    /// </summary>
    public static float waterFallingSpeed = 0f;
    public static float waterPullingSpeed = 0f;
    public static float vineFallSpeed = 0f;
    public static float quickSandFallSpeed;
    public static float quickSandPullSpeed;

    public float deathHeight;

    public int myLastBlock = -1;
    /// <summary>
    /// Shared by both players. Start sets it to 0, GroundScorer.AddScore updates it by reference on
    /// a landing, and Reset saves 100 times its value as the best distance before setting it to -1.
    /// </summary>
    public static int lastBlockLanded = -1;
    /// <summary>
    /// Shared countdown. Die and Reset set it to 2.5 seconds, the Dead state counts it down, and a
    /// tap drops it to zero. Once it is below zero, Update switches the game to EOR and the next
    /// tap calls GameController.Die.
    /// </summary>
    private static float reloadDelay = 0.5f;
    private static bool resetting = false;

    public PlayerObject otherPlayerObject;
    /// <summary>
    /// Set when a tap starts a jump from Grounded or OnVine, which stops another tap from
    /// restarting it. A landing or a vine grab clears it.
    /// </summary>
    public bool hasJumped = false;
    public int playerID = 1;

    public ParticleSystem turnPFX;
    private float collisionTimer = 0.0f;

    public Animator m_anim;
    public AnimationCurve currentJumpCurve;

    [HideInInspector]
    public Vector3 currentVelocity = Vector3.zero;

    public ParticleSystem landingPFX;
    private bool deathSequence = false;
    private CameraScript m_cam;

    /// <summary>
    /// Set on both players when the touch lifts mid-jump, and cleared when a new jump starts.
    /// </summary>
    private bool hasReleasedTouch = false;

    public bool isGrounded {
        get {
            return currentState == PlayerStates.Grounded;
        }
    }

    public Animator worldSpaceUIAnimator;

    /// <summary>
    /// True while this player's x lies inside the bounds of a CentreBonus trigger.
    /// </summary>
    private bool landedCenter;
    public float prevPlatformY;
    private bool leapFrog = false;
    private static int consecutiveLeapFrogs = 0;
    private static int doubleTapJumps = 0;

    private Collider2D m_collider;
    /// <summary>
    /// These flags come from the first touch. inputDown is true on the frame a touch begins away
    /// from UI, inputPersist while that touch is held, and inputUp on the frame it ends or is
    /// cancelled after being held.
    /// </summary>
    private bool inputDown = false;
    private bool inputUp = false;
    private bool inputPersist = false;
    public Collider2D Collider {
        get { return m_collider; }
    }


    public GameObject worldSpacePopupUIContainer;
    private static GameObject worldSpacePopupContainerInstance;

    public GameObject characterArt;
    private float collisionFreeTime = 0f;
    /// <summary>
    /// lastPos is where the previous Jump step ended and jumpStartPos is the origin of the arc.
    /// MoveTransformWithLastPos shifts both, so an arc in progress follows a moved world.
    /// </summary>
    private Vector3 lastPos = Vector3.zero;
    private Vector3 jumpStartPos = Vector3.zero;
    private GameObject trailObject;
    private bool shouldCry;
    public EmojiHandler myEmojiHandler;

    [SerializeField]
    private int bandaidThreshold;

    [SerializeField]
    private int skullThreshold;

    /// <summary>
    /// Stretch factor of the last curve built while this player was left of the other. The release
    /// velocity is multiplied by the larger of 1 and this value.
    /// </summary>
    private float jumpStartDifference;
    private int wallHits;

    [SerializeField]
    private GameObject deathPFX;
    private PFXRecolour deathPFXRecolouring;
    /// <summary>
    /// Cached in Awake so Reset can return to the start and SwapSkin can place new character art
    /// the same way.
    /// </summary>
    private Vector3 startPos;
    private Quaternion characterArtRot;
    private Vector3 characterArtOffset;

    /// <summary>
    /// Registers this instance in players and caches the components and initial transform data that
    /// Reset and SwapSkin restore later.
    /// </summary>
    private void Awake()
    {
        m_rigidBody = GetComponent<Rigidbody2D>();
        trailObject = GetComponentInChildren<SmoothTrail>().gameObject;
        players[playerID - 1] = this;

        deathPFXRecolouring = deathPFX.GetComponent<PFXRecolour>();
        startPos = transform.position;
        characterArtRot = characterArt.transform.localRotation;
        characterArtOffset = characterArt.transform.localPosition;
    }

    // use this for initialization
    void Start()
    {
        m_rigidBody.gravityScale = gravityModifier;
        m_rigidBody.mass = playerMass;

        // The Animator may sit on characterArt or on a child, so Start and SwapSkin both fall back
        // to a child search.
        m_anim = characterArt.GetComponent<Animator>();
        if (m_anim == null)
        {
            m_anim = characterArt.GetComponentInChildren<Animator>();
        }
        m_cam = Camera.main.GetComponent<CameraScript>();
        m_collider = GetComponent<Collider2D>();

        GameObject[] prewarmed = new GameObject[10];

        // Only a player that starts holding the turn clears the shared pool and claims the turn.
        if (myTurn)
        {
            wallHitPFX.Clear();
            SetMyTurn();
        }

        // Retrieving all ten before recycling any forces ten separate instances to exist, rather
        // than reusing one.
        for (int i = 0; i < 10; i++)
        {
            prewarmed[i] = wallHitPFX.RetrieveOrCreate(landingPFX.gameObject);
        }

        for (int i = 0; i < 10; i++)
        {
            wallHitPFX.Recycle(prewarmed[i]);
        }

        lastBlockLanded = 0;
        resetting = false;
        reloadDelay = 0.5f;

        // Raises, never lowers, the camera's yCap to this player's y minus orthographicSize × 0.75
        // × 1.7777778. With size 10 the offset is about 13.33, so a player at y 20 gives a cap of
        // at least 6.67.
        m_cam.yCap = Mathf.Max(m_cam.yCap, transform.position.y - m_cam.GetComponent<Camera>().orthographicSize * 0.75f * 1.7777778f);

        myEmojiHandler = GetComponentInChildren<EmojiHandler>();

        consecutiveLeapFrogs = 0;
        doubleTapJumps = 0;
    }

    /// <summary>
    /// Restores this player after a death. It saves the best distance, plays the death voice,
    /// returns the body to startPos as an enabled dynamic body, shows the art and trail again,
    /// clears and recolours the death particles for the current skin, clears the input flags and
    /// zeroes the score. For example, lastBlockLanded 7 stores 700 when the saved value is lower.
    /// </summary>
    public void Reset()
    {
        if(lastBlockLanded * 100 > PlayerPrefs.GetInt("Distance"))
        {
            PlayerPrefs.SetInt("Distance", lastBlockLanded * 100);
        }
        PlayerPrefs.Save();

        if(playerID == 1)
        {
            AudioController.Play(PlayerController.instance.GetCurrentSkinInfo().death);
        }
        else
        {
            AudioController.Play(PlayerController.instance.GetCurrentSkinInfo().death2);
        }

        lastBlockLanded = -1;
        reloadDelay = 0.5f;
        GameController.currentState = GameStates.SOR;
        UIHandler.instance.UpdateUI();

        currentState = PlayerStates.Grounded;

        transform.position = startPos;

        reloadDelay = 2.5f;
        PlayerController.instance.enabled = true;
        m_rigidBody.velocity = Vector3.zero;
        m_rigidBody.bodyType = RigidbodyType2D.Dynamic;
        m_rigidBody.isKinematic = false;
        m_collider.enabled = true;

        Renderer[] charParts = characterArt.GetComponentsInChildren<Renderer>();

        for (int i = 0, n = charParts.Length; i < n; i++)
        {
            charParts[i].enabled = true;
        }

        trailObject.GetComponent<SmoothTrail>().ClearSystem(true);
        trailObject.SetActive(true);

        Rope.instance.SetShouldRender(true);

        // After a reset the turn always goes to player 2, and SetMyTurn clears it on player 1.
        if (playerID == 2)
        {
            SetMyTurn();
        }

        ParticleSystem deathPartSys = deathPFX.GetComponent<ParticleSystem>();

        transform.rotation = Quaternion.identity;

        // Clearing and emptying the particle buffer before stopping removes puffs left over from
        // the death burst.
        deathPartSys.Clear(true);
        deathPartSys.SetParticles(null, 0);

        if (deathPartSys.isPlaying)
        {
            deathPartSys.Stop(true);
        }

        GameSkin currentMainSkin = PlayerController.instance.skinInfo[PlayerController.currentSkin];

        if (playerID == 1)
        {
            deathPFXRecolouring.SetColours(currentMainSkin.puffColors[0], currentMainSkin.puffColors[1], 0);
            deathPFXRecolouring.SetColours(currentMainSkin.explodyBitsColors[0], currentMainSkin.explodyBitsColors[1], 1);
        }
        else
        {
            deathPFXRecolouring.SetColours(currentMainSkin.puffColors2[0], currentMainSkin.puffColors2[1], 0);
            deathPFXRecolouring.SetColours(currentMainSkin.explodyBitsColors2[0], currentMainSkin.explodyBitsColors2[1], 1);
        }

        currentJumpTimer = 0;
        inputDown = false;
        inputUp = false;
        inputPersist = false;
        // Update stops reading touches until other code clears this flag.
        GameController.InputConsumed = true;

        PlayerController.instance.SetScore(0);
    }

    void Update()
    {
        // A paused game or a pending reset freezes all input, countdowns and state handling for
        // this frame.
        if (GameController.PAUSE || resetting) return; //not an else if just in case this is set during the middle of a frame, just avoids doing all the calcs
        if (!GameController.InputConsumed)
        {
            //use touch controls for everything else
            if (Input.touchCount > 0)
            {
                Touch t = Input.GetTouch(0);

                // The order matters: inputUp uses last frame's flags, then inputDown is set, and
                // inputPersist uses both new values. For the touch sequence Began, Stationary,
                // Ended the flags go (up false, down true, persist true), then (false, false,
                // true), then (true, false, false).
                inputUp = (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled) && (inputPersist || inputDown);
                inputDown = t.phase == TouchPhase.Began && !EventSystem.current.IsPointerOverGameObject(t.fingerId);
                inputPersist = (t.phase == TouchPhase.Stationary || t.phase == TouchPhase.Moved || t.phase == TouchPhase.Began) && (inputPersist || inputDown) && !inputUp;
            }
        }

        // Runs once the death countdown has passed zero. At that point the end-of-round UI shows
        // and a tap continues.
        if (reloadDelay < 0f && !resetting)
        {
            GameController.currentState = GameStates.EOR;
            UIHandler.instance.UpdateUI();

            if (inputDown)
            {
                GameController.instance.Die();
            }
        }

        // Touching any Death-layer collider kills both players. Die does nothing further once a
        // player is Dead.
        if (m_collider.IsTouchingLayers(1 << LayerMask.NameToLayer("Death")))
        {
            Die("Died by hitting a death collider");
            otherPlayerObject.Die("Died by hitting a death collider");
        }

        switch (currentState)
        {
            // A tap while the delay is still positive drops it to zero. The next frame's decrement
            // makes it negative, and the check above fires the frame after that.
            case PlayerStates.Dead:
                reloadDelay -= Time.deltaTime;
                if (inputDown && reloadDelay > 0.0f)
                {
                    reloadDelay = 0.0f;
                }
                break;

            // Dying skips the rest of Update, including the collisionFreeTime increment.
            case PlayerStates.Dying:
                return;

            case PlayerStates.Falling:
                // A ray cast 5 units from 1.5 above the player along the velocity starts the
                // landing animation before contact. The animation speed is 1 + speed/100, so at 20
                // units/s it plays at 1.2.
                if (m_anim && !m_anim.GetBool("Landing"))
                {
                    if (m_anim.GetCurrentAnimatorStateInfo(0).IsName("Jumping"))
                    {
                        if (Physics2D.Raycast(transform.position + Vector3.up * 1.5f, m_rigidBody.velocity.normalized, 5f, 1 << LayerMask.NameToLayer(GroundCollisionLayer) | 1 << LayerMask.NameToLayer(NoJumpCollisionLayer)))
                        {
                            m_anim.SetTrigger("Landing");
                            m_anim.SetBool("Jump", false);
                            m_anim.SetFloat("AnimSpeed", 1f + m_rigidBody.velocity.magnitude / 100f);
                        }
                    }
                }

                // A falling player passes the turn as soon as the partner can jump.
                if (myTurn && otherPlayerObject.CanJump())
                {
                    otherPlayerObject.SetMyTurn();
                }
                break;

            case PlayerStates.Grounded:
            case PlayerStates.OnVine:
                // A tap on a standing or vine-holding player with the turn begins a jump. The SOR
                // state becomes PLAYING, and rotation is unfrozen so the body can tumble later.
                if (!hasJumped && myTurn && inputDown)
                {
                    if (GameController.currentState == GameStates.SOR) GameController.currentState = GameStates.PLAYING;
                    hasJumped = true;
                    m_rigidBody.freezeRotation = false;

                    currentJumpTimer = 0f;

                    if (m_anim)
                    {
                        m_anim.SetBool("Jump", true);
                        m_anim.SetFloat("AnimSpeed", 1f);
                    }

                    hasReleasedTouch = false;
                }
                // On the frame a touch begins, inputPersist is also true, so the state moves to
                // Jumping in that same Update.
                if (myTurn && hasJumped && inputPersist)
                {
                    currentState = PlayerStates.Jumping;
                }
                break;



            case PlayerStates.Jumping:
                if (m_anim && !m_anim.GetBool("Landing"))
                {
                    if (m_anim.GetCurrentAnimatorStateInfo(0).IsName("Jumping"))
                    {
                        if (Physics2D.Raycast(transform.position + Vector3.up * 1.5f, m_rigidBody.velocity.normalized, 5f, 1 << LayerMask.NameToLayer(GroundCollisionLayer) | 1 << LayerMask.NameToLayer(NoJumpCollisionLayer)))
                        {
                            m_anim.SetTrigger("Landing");
                            m_anim.SetBool("Jump", false);
                            m_anim.SetFloat("AnimSpeed", 1f + m_rigidBody.velocity.magnitude / 100f);
                        }
                    }
                }
                // Lifting the touch mid-jump calls Stop, and FixedUpdate then hands the body to
                // physics with the release velocity.
                if (inputUp)
                {
                    Stop();
                    m_rigidBody.isKinematic = false;
                    otherPlayerObject.hasReleasedTouch = true;
                    hasReleasedTouch = true;
                }
                // While the touch is held, the body turns back toward upright at up to 720 degrees
                // per second and its spin is cancelled.
                if (hasJumped && myTurn && inputPersist)
                {
                    transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.identity, 720f * Time.deltaTime);
                    m_rigidBody.angularVelocity = 0f;
                }
                break;
        }

        collisionFreeTime += Time.deltaTime;
    }

    public void KillBothPlayers(string reason = null)
    {
        Die(reason);
        otherPlayerObject.Die(reason);
    }

    /// <summary>
    /// Acts only on the first call while not Dead. It freezes the body as static and kinematic,
    /// disables the collider, hides the art and trail and plays the death particles. The flash
    /// plays only if the partner is still alive, so a double death flashes once.
    /// </summary>
    public void Die(string reason = null)
    {
        if (currentState != PlayerStates.Dead)
        {
            reloadDelay = 2.5f;

            AudioController.Play("Jungle_Death");
            if (playerID == 1)
            {
                AudioController.Play(PlayerController.instance.GetCurrentSkinInfo().pain);
            }
            else
            {
                AudioController.Play(PlayerController.instance.GetCurrentSkinInfo().pain2);
            }

            PlayerController.instance.enabled = false;
            m_rigidBody.velocity = Vector3.zero;
            m_rigidBody.angularVelocity = 0f;
            m_rigidBody.gravityScale = gravityModifier;
            m_rigidBody.bodyType = RigidbodyType2D.Static;
            m_rigidBody.isKinematic = true;
            turnPFX.gameObject.SetActive(false);
            m_collider.enabled = false;

            if (deathPFX)
            {
                deathPFXRecolouring.Recolour();
                deathPFX.GetComponent<ParticleSystem>().Play(true);
            }

            Renderer[] charParts = characterArt.GetComponentsInChildren<Renderer>();

            for (int i = 0, n = charParts.Length; i < n; i++)
            {
                charParts[i].enabled = false;
            }

            trailObject.SetActive(false);

            if (otherPlayerObject.currentState != PlayerStates.Dead)
            {
                WhiteFlash.instance.Play("FlashQuick");
            }

            Rope.instance.SetShouldRender(false);
            currentState = PlayerStates.Dead;

            if (myTurn)
            {
                UAManager.DeathMilstones();
            }
        }
    }

    /// <summary>
    /// Starts a jump. It makes the body kinematic, plays the jump sounds for this player, records
    /// the start position and copies the base curve from PlayerVars. When this player is left of
    /// the other, every key's time and value is scaled by 1 + distance / last key time. For
    /// example, a last key time of 4 and a gap of 6 give a scale of 2.5, so key (2, 3) becomes (5,
    /// 7.5).
    /// </summary>
    void CreateJumpCurve()
    {
        float jumpSpeedScale = 1f;

        m_rigidBody.isKinematic = true;
        lastPos = transform.position;
        if (playerID == 1)
        {
            AudioController.Play(PlayerController.instance.GetCurrentSkinInfo().jump);
            AudioController.Play(PlayerController.instance.GetCurrentSkinInfo().exert);
        }
        else
        {
            AudioController.Play(PlayerController.instance.GetCurrentSkinInfo().jump2);
            AudioController.Play(PlayerController.instance.GetCurrentSkinInfo().exert2);
        }
        jumpStartPos = transform.position;
        currentJumpCurve = PlayerVars.instance.jumpCurve;
        JumpTime = PlayerVars.instance.JumpTime;

        if (transform.position.x < otherPlayerObject.transform.position.x)
        {
            float distance = Mathf.Abs(transform.position.x - otherPlayerObject.transform.position.x);
            int keyCount = currentJumpCurve.length;

            jumpSpeedScale = (1f + distance / currentJumpCurve.keys[currentJumpCurve.length - 1].time);
            jumpStartDifference = jumpSpeedScale;

            RaycastHit2D[] results = new RaycastHit2D[1];

            Keyframe[] newKeys = new Keyframe[keyCount];

            for (int i = 0; i < keyCount; i++)
            {
                newKeys[i] = new Keyframe(currentJumpCurve.keys[i].time * jumpSpeedScale, currentJumpCurve.keys[i].value * jumpSpeedScale, currentJumpCurve.keys[i].inTangent, currentJumpCurve.keys[i].outTangent);
            }

            if (JumpTime < PlayerVars.instance.JumpTime)
            {
                newKeys[1].time = results[0].distance * 0.9f;
            }

            currentJumpCurve = new AnimationCurve(newKeys);
        }
    }

    /// <summary>
    /// Moves one physics step along the arc. The timer grows by jumpSpeed(timer) / 0.016666 ×
    /// fixedDeltaTime, so a curve value of 0.5 at a 0.02 step adds about 0.6. Horizontal offset is
    /// the last key time × timer / JumpTime, and height is divided by the stretch.
    /// </summary>
    public void Jump()
    {
        float timerStep = PlayerVars.instance.jumpSpeed.Evaluate(currentJumpTimer) / 0.016666f;
        timerStep *= Time.fixedDeltaTime;
        currentJumpTimer += timerStep;

        float x = currentJumpCurve.keys[currentJumpCurve.length - 1].time * (currentJumpTimer / JumpTime);
        // The stretch factor: the arc's last key time divided by the base curve's. Dividing the
        // height by it undoes the value scaling, so a stretched jump goes further but no higher.
        float stretch = currentJumpCurve.keys[currentJumpCurve.length - 1].time / PlayerVars.instance.jumpCurve.keys[PlayerVars.instance.jumpCurve.length - 1].time;
        Vector3 newPosition = new Vector3(jumpStartPos.x + x, jumpStartPos.y + (currentJumpCurve.Evaluate(x) / stretch), 0f);
        Vector2 dir = (newPosition - lastPos).normalized;

        // The box cast sweeps the collider's shape from the last position toward the new one.
        // Non-trigger hits on Ground, Death or NoJump layers whose normal is not nearly aligned
        // with the motion end the arc at the hit distance.
        RaycastHit2D hit = Physics2D.BoxCast(transform.TransformPoint(m_collider.offset), (m_collider as BoxCollider2D).size, transform.rotation.eulerAngles.z, dir, Vector3.Distance(lastPos, newPosition), 1 << LayerMask.NameToLayer(GroundCollisionLayer) | 1 << LayerMask.NameToLayer("Death") | 1 << LayerMask.NameToLayer(NoJumpCollisionLayer));
        if (hit && !hit.collider.isTrigger && Vector2.Dot(hit.normal, dir) < 0.9f)
        {
            // NoJump surfaces only stop the arc while it is moving downward, so a rising jump
            // passes through them.
            if (hit.transform.gameObject.layer != LayerMask.NameToLayer(NoJumpCollisionLayer) || dir.y < 0 )
            {
                newPosition = lastPos + (Vector3)dir * hit.distance;
                currentJumpTimer = JumpTime;

                // Jumping into a Death-layer surface kills both players and skips the move.
                if (hit.transform.gameObject.layer == LayerMask.NameToLayer("Death"))
                {
                    Die("Died by jumping into a death collider");
                    otherPlayerObject.Die("Died by hitting a death collider");
                    return;
                }
            }
        }

        // Velocity is (new position - lastPos) / fixedDeltaTime, built in place. A step from (0,
        // 0) to (0.3, 0.1) at 0.02 gives (15, 5).
        currentVelocity = lastPos;

        Debug.DrawLine(transform.position, newPosition, new Color(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f)), 60);
        // MoveTowards with a 100-unit limit reaches newPosition unless the step is longer than
        // that. The rigid body is then synced so physics sees the same spot.
        transform.position = Vector3.MoveTowards(lastPos, newPosition, 100f);
        m_rigidBody.position = transform.position;

        currentVelocity -= transform.position;
        currentVelocity = -currentVelocity;
        currentVelocity /= Time.fixedDeltaTime;

        lastPos = transform.position;

        // Reaching JumpTime, naturally or from a hit, calls Stop, and the next FixedUpdate
        // releases the body.
        if (currentJumpTimer >= JumpTime)
        {
            Stop();
        }
    }

    /// <summary>
    /// Dead and Dying players get no physics handling. A zero timer in Jumping marks the first
    /// step, which builds the curve before moving.
    /// </summary>
    void FixedUpdate()
    {
        if(currentState == PlayerStates.Dead || currentState == PlayerStates.Dying)
        {
            return;
        }
        
        if (currentState == PlayerStates.Jumping)
        {
            if (currentJumpTimer == 0)
            {
                CreateJumpCurve();
            }

            if (currentJumpTimer < JumpTime) Jump();
        }
        else if (shouldStop && currentState == PlayerStates.Falling)
        {
            m_rigidBody.isKinematic = false;

            m_rigidBody.position = transform.position;
            m_rigidBody.velocity = new Vector2(currentVelocity.x * releaseXVelocityMaintain * Mathf.Max(1f, jumpStartDifference), -releaseDropSpeed * Mathf.Max(1f, jumpStartDifference));
            currentVelocity = Vector2.zero;

            if (otherPlayerObject.currentState == PlayerStates.Grounded || otherPlayerObject.currentState == PlayerStates.OnVine)
            {
                otherPlayerObject.SetMyTurn();
            }

            currentJumpTimer = JumpTime;

            shouldStop = false;
        }
        else if (currentState == PlayerStates.InWater)
        {
            // In water, horizontal motion stops, vertical speed is clamped and the turn passes to
            // the partner.
            m_rigidBody.velocity = new Vector2(0f, Mathf.Clamp(m_rigidBody.velocity.y, -waterFallingSpeed, waterPullingSpeed));
            if (myTurn)
            {
                otherPlayerObject.SetMyTurn();
            }
        }
        else if (currentState == PlayerStates.OnVine)
        {
            // The body is kinematic on a vine, so the player slides down vineFallSpeed ×
            // fixedDeltaTime each step.
            transform.Translate(0f, vineFallSpeed * -Time.fixedDeltaTime, 0f, Space.World);
        }
        else if (currentState == PlayerStates.InQuickSand)
        {
            m_rigidBody.velocity = new Vector2(0f, Mathf.Clamp(m_rigidBody.velocity.y, -quickSandFallSpeed, quickSandPullSpeed));
        }
        else if (currentState == PlayerStates.Grounded)
        {
            // A box cast 0.25 units down from the collider's shape checks for support. With none,
            // the player falls. The turn passes when this player holds it and the partner is
            // grounded, or whenever the partner is on a vine.
            RaycastHit2D groundedCast = Physics2D.BoxCast(transform.TransformPoint(m_collider.offset), (m_collider as BoxCollider2D).size, transform.rotation.eulerAngles.z, new Vector2(0f, -1f), 0.25f, 1 << LayerMask.NameToLayer(GroundCollisionLayer) | 1 << LayerMask.NameToLayer(NoJumpCollisionLayer));
            if (!groundedCast)
            {
                currentState = PlayerStates.Falling;

                if ((myTurn && otherPlayerObject.currentState == PlayerStates.Grounded) || otherPlayerObject.currentState == PlayerStates.OnVine)
                {
                    otherPlayerObject.SetMyTurn();
                }
            }
        }


    }

    /// <summary>
    /// Gives this player the turn, takes it from the partner, and moves the turn indicator effect
    /// to this player.
    /// </summary>
    void SetMyTurn()
    {
        myTurn = true;
        otherPlayerObject.myTurn = false;

        turnPFX.gameObject.SetActive(true);
        if (turnPFX.isStopped) turnPFX.Play();
        if (otherPlayerObject.turnPFX.isPlaying) otherPlayerObject.turnPFX.Stop();
        otherPlayerObject.turnPFX.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only flags the release. FixedUpdate applies the release velocity on the next physics step
    /// while the state is still Falling.
    /// </summary>
    public void Stop()
    {
        shouldStop = true;

        currentState = PlayerStates.Falling;
    }

    bool shouldStop = false;
    /// <summary>
    /// Replaces the character art with the current skin's model for this player ID, restoring the
    /// cached offset and rotation. It gives the art its own copy of the skin's animator controller
    /// and replaces the trail at the same offset when the skin has one. Otherwise it logs an error
    /// and keeps the old trail. Finally it recolours the death effect.
    /// </summary>
    public void SwapSkin()
    {
        Destroy(characterArt);
        GameSkin currentMainSkin = PlayerController.instance.skinInfo[PlayerController.currentSkin];

        if (playerID == 1)
        {
            characterArt = Instantiate(currentMainSkin.player1Model);
        }
        if (playerID == 2)
        {
            characterArt = Instantiate(currentMainSkin.player2Model);
        }

        characterArt.transform.SetParent(transform);
        characterArt.transform.localPosition = characterArtOffset;
        characterArt.transform.localRotation = characterArtRot;
        if (playerID == 1)
        {
            characterArt.GetComponent<Animator>().runtimeAnimatorController = Instantiate(currentMainSkin.playerAnimatorController);
        }
        if (playerID == 2)
        {
            characterArt.GetComponent<Animator>().runtimeAnimatorController = Instantiate(currentMainSkin.playerAnimatorController2);
        }

        m_anim = characterArt.GetComponent<Animator>();
        if (m_anim == null)
        {
            m_anim = characterArt.GetComponentInChildren<Animator>();
        }

        Vector3 trailOffset = trailObject.transform.localPosition;

        if(currentMainSkin.playerTrail != null)
        {
            Destroy(trailObject);
        }
        else
        {
            Debug.LogError("ERROR: No playerTrail set for " + currentMainSkin.name + " character!\n -* Using Previous playerTrail to avoid CRASH! *- ");
        }

        if (playerID == 1)
        {
            if (currentMainSkin.playerTrail != null)
            {
                trailObject = Instantiate(currentMainSkin.playerTrail.gameObject, transform);
            }
            else
            {
                Debug.LogError("ERROR: No playerTrail set for " + currentMainSkin.name + " character!");
            }
            trailObject.transform.localPosition = trailOffset;

            deathPFXRecolouring.SetColours(currentMainSkin.puffColors[0], currentMainSkin.puffColors[1], 0);
            deathPFXRecolouring.SetColours(currentMainSkin.explodyBitsColors[0], currentMainSkin.explodyBitsColors[1], 1);
        }
        if (playerID == 2)
        {
            if (currentMainSkin.playerTrail != null)
            {
                trailObject = Instantiate(currentMainSkin.playerTrail2.gameObject, transform);
            }
            else
            {
                Debug.LogError("ERROR: No playerTrail set for " + currentMainSkin.name + " character!");
            }
            trailObject.transform.localPosition = trailOffset;

            deathPFXRecolouring.SetColours(currentMainSkin.puffColors2[0], currentMainSkin.puffColors2[1], 0);
            deathPFXRecolouring.SetColours(currentMainSkin.explodyBitsColors2[0], currentMainSkin.explodyBitsColors2[1], 1);
        }
    }

    private void OnDrawGizmos()
    {
        Gizmos.color = Color.green;
        // Draws a green line from 0.5 above to 1 below the player in the editor.
        Gizmos.DrawLine(transform.position + Vector3.up * 0.5f, transform.position + Vector3.down * 1f);
    }

    /// <summary>
    /// Finish-line objects are ignored. On Ground or NoJump surfaces, a contact whose normal has an
    /// up component above 0.25 counts as ground. A 45° slope (0.71) counts, while a vertical wall
    /// (0) does not.
    /// </summary>
    private void OnCollisionEnter2D(Collision2D col)
    {
        string collisionLayerName = LayerMask.LayerToName(col.gameObject.layer);

        if(col.gameObject.GetComponent<FinishLine>() != null)
        {
            return;
        }

        if (collisionLayerName == GroundCollisionLayer || collisionLayerName == NoJumpCollisionLayer)
        {
            bool onGround = false;

            ContactPoint2D[] hits = col.contacts;
            int contactCount = hits.Length;
            Vector2 up = new Vector2(0f, 1f);
            for (int i = 0; i < contactCount; i++)
            {
                if (Vector2.Dot(hits[i].normal, up) > 0.25f)
                {
                    onGround = true;
                }
            }

            // A falling player that lands scores the block, becomes able to jump again, freezes
            // rotation if spinning under 30 degrees per second, and stops. It takes the turn if
            // the partner cannot jump and this player lacks it.
            if (onGround && currentState == PlayerStates.Falling)
            {
                currentState = PlayerStates.Grounded;
                PlayerController.instance.UpdateScore();
                GroundScorer scorer = col.gameObject.GetComponentInParent<GroundScorer>();
                if (scorer != null) scorer.AddScore(ref lastBlockLanded);
                hasJumped = false;

                if (Mathf.Abs(m_rigidBody.angularVelocity) < 30) m_rigidBody.freezeRotation = true;

                if (otherPlayerObject.currentState != PlayerStates.Grounded && otherPlayerObject.currentState != PlayerStates.OnVine && !myTurn)
                {
                    SetMyTurn();
                }

                m_rigidBody.velocity = Vector2.zero;

            }
            else if (!onGround && currentState == PlayerStates.Falling)
            {
                // A side or ceiling hit while falling bounces the player along the first contact
                // normal with an impulse of min(2 × relative speed, 30 × mass). At speed 12 and
                // mass 1 the impulse is 24. Hits faster than 10 also play impact and pain sounds.
                m_rigidBody.AddForceAtPosition(col.contacts[0].normal * Mathf.Min(col.relativeVelocity.magnitude*2f, 30f*m_rigidBody.mass), col.contacts[0].point, ForceMode2D.Impulse);

                if ((playerID == 1 && col.relativeVelocity.magnitude > 10f) || (playerID == 2 && col.relativeVelocity.magnitude > 10f))
                {
                    if (playerID == 1)
                    {
                        AudioController.Play(PlayerController.instance.GetCurrentSkinInfo().impact);
                        AudioController.Play(PlayerController.instance.GetCurrentSkinInfo().pain);
                    }
                    else
                    {
                        AudioController.Play(PlayerController.instance.GetCurrentSkinInfo().impact2);
                        AudioController.Play(PlayerController.instance.GetCurrentSkinInfo().pain2);
                    }
                }
            }
        }
    }

    private void OnCollisionExit2D(Collision2D col)
    {
        string collisionLayerName = LayerMask.LayerToName(col.collider.gameObject.layer);

        if (collisionLayerName == GroundCollisionLayer)
        {
        } 
        else if(collisionLayerName == NoJumpCollisionLayer)
        {

        }
    }

    /// <summary>
    /// Runs on every step of contact. It ends a jumping animation, then treats the first contact
    /// with any upward normal component as ground.
    /// </summary>
    private void OnCollisionStay2D(Collision2D col)
    {
        if (m_anim)
        {
            if (!m_anim.GetCurrentAnimatorStateInfo(0).IsName("Idle"))
            {
                if (m_anim.GetCurrentAnimatorStateInfo(0).IsName("Jumping"))
                {
                    m_anim.SetTrigger("Landing");
                    m_anim.SetBool("Jump", false);

                    AudioController.Play("Land");
                }
            }
        }

        bool onGround = false;

        ContactPoint2D[] hits = col.contacts;
        for (int i = 0, n = hits.Length; i < n; i++)
        {
            float dot = Vector2.Dot(hits[i].normal, Vector2.up);
            if (dot > 0.01f)
            {
                onGround = true;
                if (currentState == PlayerStates.Falling)
                {
                    currentState = PlayerStates.Grounded;
                }
                collisionTimer = 0;
                float myRot = transform.localEulerAngles.z;
                // Wraps the angle into [0, 360), so 370 becomes 10.
                myRot -= Mathf.Floor(transform.localEulerAngles.z / 360f) * 360f;
                // A body fully at rest but tilted more than 2 degrees from upright is snapped
                // upright. It is then moved down by half the collider's width.
                if (Mathf.Abs(m_rigidBody.angularVelocity) < 0.01f && m_rigidBody.velocity == Vector2.zero && myRot > 2f && myRot < 358f)
                {
                    transform.rotation = Quaternion.identity;
                    m_rigidBody.freezeRotation = false;
                    transform.Translate(0f, -m_collider.bounds.extents.x, 0f, Space.Self);
                }

                hasJumped = false;
                break;
            }
        }

        // Touching something while the scripted arc is still running ends the arc. It steps the
        // player back by one frame of velocity and makes the body dynamic.
        if (hasJumped && currentJumpTimer < JumpTime)
        {
            currentJumpTimer = JumpTime;
            transform.position -= (Vector3)m_rigidBody.velocity * Time.deltaTime;
            m_rigidBody.isKinematic = false;
        }
    }

    private void OnTriggerStay2D(Collider2D col)
    {
        string colliderLayer = LayerMask.LayerToName(col.gameObject.layer);

        // The bonus holds only while the player's x is strictly inside the trigger's horizontal
        // bounds.
        if (col.gameObject.layer == LayerMask.NameToLayer("CentreBonus"))
        {
            if (transform.position.x > col.bounds.min.x && transform.position.x < col.bounds.max.x)
            {
                landedCenter = true;
            }
        }

        if (colliderLayer == QuickSandCollisionLayer)
        {
            // Sinking until the collider lies fully within the sand's vertical bounds kills both
            // players.
            if (m_collider.bounds.max.y < col.bounds.max.y && m_collider.bounds.min.y > col.bounds.min.y)
            {
                Die("Died by Quicksand");
                otherPlayerObject.Die("Died by Quicksand");
                return;
            }
        }

        if (currentState != PlayerStates.Dead && col.gameObject.layer == LayerMask.NameToLayer(WaterCollisionLayer))
        {
            // The splash plays on the step the player enters the water.
            if (currentState != PlayerStates.InWater)
                AudioController.Play("Underwater_Splash");
            currentState = PlayerStates.InWater;

            if (!AudioController.IsPlaying("Underwater_Loop"))
            {
                AudioController.Play("Underwater_Loop");
            }
            // Sound effects and voice stay at 40% volume while underwater. OnTriggerExit2D
            // restores them to full.
            AudioController.SetCategoryVolume("SFX", 0.4f);
            AudioController.SetCategoryVolume("VO", 0.4f);

            // A player in water with the turn hands it over as soon as the partner can jump.
            if (otherPlayerObject.CanJump() && myTurn)
            {
                otherPlayerObject.SetMyTurn();
            }
        }
    }

    private void OnTriggerExit2D(Collider2D col)
    {
        string colliderLayer = LayerMask.LayerToName(col.gameObject.layer);

        // Leaving water or sand drops a living player into Falling and restores full SFX and VO
        // volume.
        if (currentState != PlayerStates.Dead && (colliderLayer == WaterCollisionLayer || colliderLayer == QuickSandCollisionLayer))
        {
            currentState = PlayerStates.Falling;
            AudioController.Stop("Underwater_Loop");
            AudioController.SetCategoryVolume("SFX", 1f);
            AudioController.SetCategoryVolume("VO", 1f);
        }

        // Leaving a vine drops the player, makes the body dynamic again and passes the turn.
        if (colliderLayer == VineCollisionLayer && currentState == PlayerStates.OnVine)
        {
            currentState = PlayerStates.Falling;
            m_rigidBody.isKinematic = false;
            otherPlayerObject.SetMyTurn();
        }
        if (col.gameObject.layer == LayerMask.NameToLayer("CentreBonus"))
        {
            landedCenter = false;
        }
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        string colliderLayer = LayerMask.LayerToName(col.gameObject.layer);

        // Entering water while the partner is already in water drowns both. The volume is restored
        // first, because Die does not restore it.
        if (colliderLayer == WaterCollisionLayer)
        {
            currentState = PlayerStates.InWater;

            if (otherPlayerObject.currentState == PlayerStates.InWater)
            {
                AudioController.Stop("Underwater_Loop");
                AudioController.SetCategoryVolume("SFX", 1f);
                AudioController.SetCategoryVolume("VO", 1f);
                Die("Died by drowning");
                otherPlayerObject.Die("Died by drowning");
                return;
            }
            if (myTurn)
            {
                if (otherPlayerObject.CanJump())
                {
                    otherPlayerObject.SetMyTurn();
                }
            }
        }

        // Grabbing a vine ends any arc, stops all motion, makes the body kinematic so FixedUpdate
        // can slide it, and allows a new jump. The turn passes if the partner can jump, whoever
        // held it.
        if (colliderLayer == VineCollisionLayer)
        {
            currentState = PlayerStates.OnVine;
            currentJumpTimer = JumpTime;
            currentVelocity = Vector2.zero;
            m_rigidBody.velocity = Vector2.zero;
            m_rigidBody.isKinematic = true;
            m_rigidBody.angularVelocity = 0f;
            hasJumped = false;
            if (otherPlayerObject.CanJump())
            {
                otherPlayerObject.SetMyTurn();
            }
        }

        if (colliderLayer == QuickSandCollisionLayer)
        {
            currentState = PlayerStates.InQuickSand;
            if (myTurn)
            {
                if (otherPlayerObject.CanJump())
                {
                    otherPlayerObject.SetMyTurn();
                }
            }
        }

        // A SlowMo trigger points the death camera at this player and slows time briefly.
        if (col.gameObject.layer == LayerMask.NameToLayer("SlowMo"))
        {
            m_cam.DeathCameraTarget(transform);
            StartCoroutine("SlowDownTime");
        }
    }

    /// <summary>
    /// Drops timeScale to 0.2 and scales fixedDeltaTime to 0.004, keeping physics steps per real
    /// second unchanged. After 1.25 real seconds it releases the camera and raises timeScale by the
    /// unscaled frame time, reaching 1 in about 0.8 real seconds.
    /// </summary>
    IEnumerator SlowDownTime()
    {
        Time.timeScale = 0.2f;
        Time.fixedDeltaTime = 0.02f * Time.timeScale;
        yield return new WaitForSecondsRealtime(1.25f);
        m_cam.DeathCameraTarget(null);
        while (Time.timeScale < 1f)
        {
            Time.timeScale = Mathf.Min(1f, Time.timeScale + Time.unscaledDeltaTime);
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            yield return null;
        }
    }

    /// <summary>
    /// Ramps time back to normal speed the same way, keeping fixedDeltaTime proportional to
    /// timeScale.
    /// </summary>
    IEnumerator ResetTime()
    {
        while (Time.timeScale < 1f)
        {
            Time.timeScale = Mathf.Min(1f, Time.timeScale + Time.unscaledDeltaTime);
            Time.fixedDeltaTime = 0.02f * Time.timeScale;
            yield return null;
        }
    }

    /// <summary>
    /// Returns a pooled effect to the shared pool after the given scaled time.
    /// </summary>
    IEnumerator RecycleHitPFX(GameObject pfxInstance, float time)
    {
        yield return new WaitForSeconds(time);
        wallHitPFX.Recycle(pfxInstance);
        yield return null;
    }

    /// <summary>
    /// Only standing or vine-holding players can take a turn and jump.
    /// </summary>
    private bool CanJump()
    {
        return currentState == PlayerStates.Grounded || currentState == PlayerStates.OnVine;
    }

    /// <summary>
    /// Shifts the player, its rigid body and the arc's origin and last position by the same amount,
    /// so a jump in progress continues from the moved place.
    /// </summary>
    public void MoveTransformWithLastPos(Vector3 diff)
    {
        transform.Translate(diff, Space.World);
        m_rigidBody.MovePosition(transform.position);
        lastPos += diff;
        jumpStartPos += diff;
    }

    /// <summary>
    /// Freezes the body and disables its collider. While Dying, Update returns early and
    /// FixedUpdate does nothing, but Die can still run because it only skips Dead players.
    /// </summary>
    public void SetDying()
    {
        currentState = PlayerStates.Dying;
        m_rigidBody.velocity = Vector3.zero;
        m_rigidBody.bodyType = RigidbodyType2D.Static;
        m_rigidBody.isKinematic = true;
        m_collider.enabled = false;
    }

    public enum PlayerStates { Grounded, Jumping, Falling, InWater, OnVine, InQuickSand, Dead, Dying }

    /// <summary>
    /// Applies the same colour pair to both recolour channels and recolours at once.
    /// </summary>
    public void RecolourDeathPFX(Color minCol, Color maxCol)
    {
        deathPFXRecolouring.SetColours(minCol, maxCol, 0);
        deathPFXRecolouring.SetColours(minCol, maxCol, 1);
        deathPFXRecolouring.Recolour();
    }
}
