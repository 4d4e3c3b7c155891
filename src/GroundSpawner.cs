/*
 * Builds an endless run of ground by chaining pooled platform pieces end to end. Start fills
 * per-kit pools, or a single debug pool, and then pre-spawns pieces. Every spawned piece starts a
 * RecyclePlatform coroutine that calls SpawnGround for the next piece once the player's score
 * passes that piece's end plus platformSpawnDistance, so spawning keeps itself going.
 * CheckPlatformLevel runs before each normal spawn: it moves kit pools into or out of the active
 * pool according to distance, and it may open a transition, which places a door and draws pieces
 * from that transition's own pool until its distance runs out. ClearPlatforms and Reset stop all
 * coroutines and restart the chain from the starting platform.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

//This class controls the spawning behaviour and order of the kits/platforms.
public class GroundSpawner : MonoBehaviour {

    /// <summary>
    /// Set in Awake so other scripts can reach the spawner; each Awake overwrites it with its own
    /// object.
    /// </summary>
    public static GroundSpawner instance = null;

    /// <summary>
    /// One pool per kit holding that kit's pooled platforms, or a single pool holding only the
    /// debug kit when debugKit is set.
    /// </summary>
    private RecycleList[] speedPlatformStack;
    /// <summary>
    /// Indexed [kit][transition]; holds the pooled pieces used while that transition is running.
    /// </summary>
    private RecycleList[][] transitionPlatformStack;
    /// <summary>
    /// Entry door objects per kit and transition, created once and kept hidden until SpawnPlatform
    /// places them; fromTransitions holds the matching exit doors.
    /// </summary>
    private GameObject[][] toTransitions;
    private GameObject[][] fromTransitions;
    private RecycleList[] sandBoxPlatformStack;
    private RecycleList activeSandboxPlatformStack;

    /// <summary>
    /// Pool that SpawnGround draws normal pieces from; CheckPlatformLevel adds and removes kit
    /// pools as distance crosses each kit's score range.
    /// </summary>
    private RecycleList activeSpeedPlatformStack = new RecycleList();
    private RecycleList activeTransitionStack = new RecycleList();

    private GameObject defaultKit;

    /// <summary>
    /// Most recently placed piece; getTopRightPos reads its end point to place the next piece.
    /// </summary>
    private GameObject lastSpawned;

    [SerializeField]
    private float platformLingeringDistance = 20f; // The distance needed to travel past the end of a platform to recycle it.

    [SerializeField]
    private PlatformDifficultyContainer[] kits;

    private PlatformDifficultyContainer[] kitInstances;

    [SerializeField]
    private GameObject startingPlatform;

    [SerializeField]
    private GameObject debugKit;

    [SerializeField]
    private int preSpawnedKits = 5; //Number of kits to spawn before the game starts.

    /// <summary>
    /// Kit whose jungle platforms and pool SpawnGround uses for normal pieces.
    /// </summary>
    private int lastAddedKitIndex = 0;

    /// <summary>
    /// How far past a piece's end, in world x, the score must get before the next piece is spawned.
    /// </summary>
    [SerializeField]
    private float platformSpawnDistance = 10;

    /// <summary>
    /// While transitionType is -1 no transition is running; otherwise the two fields index the kit
    /// and the transition whose pool is used.
    /// </summary>
    private int transitionDifficulty = -1;
    private int transitionType = -1;
	/// <summary>
	/// Rounded distance (x times 10) at which the current transition began.
	/// </summary>
	private float transitionStart;

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start()
    {
        // In debug mode only one pool exists, so this loop and CheckPlatformLevel only touch kit
        // 0.
        speedPlatformStack = new RecycleList[debugKit == null ? kits.Length : 1];
        transitionPlatformStack = new RecycleList[kits.Length][];
        toTransitions = new GameObject[kits.Length][];
        fromTransitions = new GameObject[kits.Length][];

        for (int i = 0; i < speedPlatformStack.Length; i++)
        {
            speedPlatformStack[i] = new RecycleList();

            transitionPlatformStack[i] = new RecycleList[kits[i].transitions.Length];
            for (int u = 0; u < kits[i].transitions.Length; u++)
            {
                transitionPlatformStack[i][u] = new RecycleList();
            }
        }

        if (debugKit != null)
        {
            // Debug mode pools a single instance of debugKit and skips InstantiateKits, so no
            // doors or transition platforms are created.
            speedPlatformStack[0].Recycle(Instantiate(debugKit));
        }
        else
        {
            InstantiateKits();
        }

        if (defaultKit == null)
        {
            // The starting platform anchors the chain: getTopRightPos falls back to it and Reset
            // reactivates it.
            defaultKit = Instantiate(startingPlatform);
        }

        if (lastSpawned == null)
        {
            lastSpawned = defaultKit;
        }

        // Each of these pieces starts one coroutine that later spawns exactly one successor, so
        // this many pieces stay queued ahead.
        for(int i = 0; i < preSpawnedKits; i++)
        {
            SpawnGround();
        }
    }

    /// <summary>
    /// Gives each kit's pool two instances of every non-null jungle platform through the two
    /// identical loops, creates the kit's hidden entry and exit doors, and pools one instance of
    /// each transition platform. It relies on the arrays sized in Start.
    /// </summary>
    public void InstantiateKits()
    {
        for (int i = 0; i < kits.Length; i++)
        {
            //fill the pool with frequently encountered platforms (mostly kit ending pieces).
            for (int p = 0; p < kits[i].junglePlatforms.Length; p++)
            {
                if (kits[i].junglePlatforms[p] != null)
                {
                    GameObject obj = Instantiate(kits[i].junglePlatforms[p]);
                    speedPlatformStack[i].Recycle(obj);
                }
            }

            for (int p = 0; p < kits[i].junglePlatforms.Length; p++)
            {
                if (kits[i].junglePlatforms[p] != null)
                {
                    GameObject obj = Instantiate(kits[i].junglePlatforms[p]);
                    speedPlatformStack[i].Recycle(obj);
                }
            }

            for (int p = 0; p < kits[i].transitions.Length; p++)
            {
            }

            toTransitions[i] = new GameObject[kits[i].transitions.Length];
            fromTransitions[i] = new GameObject[kits[i].transitions.Length];

            //initialize the pooled kit path elements
            for (int p = 0; p < toTransitions[i].Length; p++)
            {
                toTransitions[i][p] = Instantiate(kits[i].transitions[p].toTransitionArea);
                toTransitions[i][p].SetActive(false);

                fromTransitions[i][p] = Instantiate(kits[i].transitions[p].fromTransitionArea);
                fromTransitions[i][p].SetActive(false);

                for (int q = 0; q < kits[i].transitions[p].transitionPlatforms.Length; q++)
                {
                    GameObject obj = Instantiate(kits[i].transitions[p].transitionPlatforms[q]);
                    transitionPlatformStack[i][p].Recycle(obj);
                }
            }
        }
    }

    public void SpawnGround()
    {
        if (debugKit == null)
        {
            CheckPlatformLevel();
        }

        Vector2 rightSpawnPos = getTopRightPos();

        bool expanded = false;

        RecycleList currentStack = null;
        RecycleList maxStack = null;
        GameObject spawnedPrefab = null;

        // Normal pieces come from the active pool, with a random prefab from the last added kit;
        // during a transition both the stack and the prefab come from that transition.
        if (transitionType == -1)
        {
            currentStack = activeSpeedPlatformStack;
            maxStack = speedPlatformStack[lastAddedKitIndex];
            spawnedPrefab = kits[lastAddedKitIndex].junglePlatforms.GetRandom();
        }
        else
        {
            currentStack = activeTransitionStack;
            maxStack = transitionPlatformStack[transitionDifficulty][transitionType];
            spawnedPrefab = kits[transitionDifficulty].transitions[transitionType].transitionPlatforms.GetRandom();
        }

        if (debugKit == null)
        {
			// Avoids placing the same piece twice in a row by taking the inactive object after
			// lastSpawned, wrapping around. With 3 inactive objects and lastSpawned at index 2,
			// index 0 is used; if lastSpawned is not in the list, IndexOf gives -1 and index 0 is
			// used as well.
			if (lastSpawned != null && lastSpawned.name == spawnedPrefab.name && currentStack.inactiveObjects.Count > 1)
			{
				spawnedPrefab = currentStack.inactiveObjects[(currentStack.inactiveObjects.IndexOf(lastSpawned) + 1) % currentStack.inactiveObjects.Count];
			}

            lastSpawned = currentStack.RetrieveOrCreateRandom(spawnedPrefab, rightSpawnPos, out expanded);
        } else
        {
            lastSpawned = activeSpeedPlatformStack.RetrieveOrCreateRandom(debugKit, rightSpawnPos, out expanded);
        }
        if (expanded)
        {
            // An object created to meet demand is also added to its kit or transition pool, so
            // ClearPlatforms hides it and CheckPlatformLevel moves it along with its kit.
            maxStack.AddUniqueObjectToPool(lastSpawned);
        }

        // The end x is read after placing the piece, so both coroutine thresholds count from this
        // piece's end.
        StartCoroutine(RecyclePlatform(lastSpawned, getTopRightPos().x, currentStack));
    }

    /// <summary>
    /// Places one prebuilt object, such as a transition door, at the current end; its coroutine
    /// only hides it because no pool holds it.
    /// </summary>
    public void SpawnPlatform(GameObject platform)
    {
        Vector2 rightSpawnPos = getTopRightPos();
        platform.transform.position = rightSpawnPos;
        platform.SetActive(true);

        lastSpawned = platform;

        StartCoroutine(RecyclePlatform(lastSpawned, getTopRightPos().x));
    }

    /// <summary>
    /// Creates a fresh instance in the active pool. In challenge mode no coroutine starts, so this
    /// piece is never recycled here and triggers no follow-up SpawnGround.
    /// </summary>
    public void SpawnNewPlatform(GameObject prefab, bool challengeMode = false)
    {
        GameObject platform = Instantiate(prefab);
        platform.SetActive(false);

        Vector2 rightSpawnPos = getTopRightPos();
        platform.transform.position = rightSpawnPos;
        platform.SetActive(true);

        lastSpawned = platform;

        activeSpeedPlatformStack.AddUniqueObjectToPool(platform);

        if(!challengeMode)
            StartCoroutine(RecyclePlatform(lastSpawned, getTopRightPos().x));
    }

    public void CheckPlatformLevel()
    {
        float totalDistance = getTopRightPos().x;

        for(int i = 0; i < speedPlatformStack.Length; i++)
        {
            // Scaled by 10 to match the score units used by the kit ranges and by RecyclePlatform;
            // an end at x = 12.34 gives 123.
            int roundedDistance = Mathf.RoundToInt(totalDistance * 10f);

            // A kit starts the first time distance lies within its inclusive start-to-stop range
            // while it is not already marked as spawned.
            if(!kits[i].isSpawned && roundedDistance >= kits[i].startSpawningScore && roundedDistance <= kits[i].stopSpawningScore)
            {
                kits[i].isSpawned = true;

                int poolCount = speedPlatformStack[i].Count();

                //Adding the normal kit pieces to the active platform recyclelist.

                for(int poolIndex = 0; poolIndex < poolCount; poolIndex++)
                {
                    // Hands every pooled object of the newly started kit to the active pool so
                    // SpawnGround can pick it.
                    activeSpeedPlatformStack.Recycle(speedPlatformStack[i][poolIndex]);
                }

                for (int p = 0; p < transitionPlatformStack[i].Length; p++)
                {
                    for (int u = 0; u < transitionPlatformStack[i][p].Count(); u++)
                    {
                    }
                }

                //set the endless spawner to begin spawning these cached platforms when passing the doorway.

                int transitionChance = UnityEngine.Random.Range(1, 100);
                // The int overload of Random.Range excludes its max, so the roll is 1 to 99.
                // Transitions take consecutive slices sized by transitionChance: with chances 30
                // and 50, rolls 1-29 pick the first, 30-79 the second and 80-99 none, so a kit can
                // start without a transition.
                int currentInterval = 0;

                for (int p = 0; p < kits[i].transitions.Length; p++)
                {
                    if (transitionChance >= currentInterval && transitionChance < currentInterval + kits[i].transitions[p].transitionChance)
                    {
                        transitionDifficulty = i;
                        transitionType = p;
						// Stored so the exit door is placed once rounded distance grows by
						// transitionDistance past this point.
						transitionStart = roundedDistance;

                        SpawnPlatform(toTransitions[i][p]);
                    }

                    currentInterval += kits[i].transitions[p].transitionChance;
                }

				// Kits are checked in order, so when ranges overlap the highest newly started kit
				// supplies normal pieces.
				lastAddedKitIndex = i;
            }
            else if (i < speedPlatformStack.Length - 1 && roundedDistance >= kits[i].stopSpawningScore)
            {
                // A kit past its stop score is taken back out of both active pools; the last kit
                // is never removed by this branch.
                kits[i].isSpawned = false;
                //recycle every platform still in use from the previous stack, or if deactivated, do nothing.
                int poolCount = speedPlatformStack[i].Count();
                for (int p = 0; p < poolCount; p++)
                {
                    activeSpeedPlatformStack.RemoveFromPool(speedPlatformStack[i][p]);
                }

                int count = transitionPlatformStack[i].Length;
                for (int p = 0; p < count; p++)
                {
                    for(int u = 0; u < transitionPlatformStack[i][p].Count(); u++)
                    {
                        activeTransitionStack.RemoveFromPool(transitionPlatformStack[i][p][u]);
                    }
                }
            }

			// Ends a running transition once distance passes its start by transitionDistance,
			// placing the exit door and sending SpawnGround back to normal pieces. This sits
			// inside the loop but fires once, because the fields drop to -1.
			if (transitionType != -1 && roundedDistance > transitionStart + kits[transitionDifficulty].transitions[transitionType].transitionDistance)
            {
                SpawnPlatform(fromTransitions[transitionDifficulty][transitionType]);

                transitionType = -1;
                transitionDifficulty = -1;
            }
        }
    }

	//Returns the last kit's endpoint. Will only work if all kits have EndPoints as GameObjects.
    public Vector2 getTopRightPos()
    {
        // Uses the starting platform's position when nothing has been placed yet.
        if (lastSpawned == null)
            return defaultKit.transform.position;
		Transform endPoint = lastSpawned.transform.Find("EndPoint");
		if (endPoint != null)
			return endPoint.position;

		Debug.LogError("Missing EndPoint on kit!", lastSpawned);

        // Used when EndPoint is missing: it keeps the top-right corner of the collider whose right
        // edge lies furthest right, and later colliders win ties. With no colliders, or with no
        // right edge at or past x = 0, it returns zero.
        Vector2 topRight = Vector2.zero;
        Collider2D[] cols = lastSpawned.GetComponentsInChildren<Collider2D>();

        for (int i = 0; i < cols.Length; i++)
        {
            Vector3 colCenter = cols[i].bounds.center;
            if (colCenter.x + cols[i].bounds.extents.x >= topRight.x)
            {
                topRight = colCenter + cols[i].bounds.extents;
            }
        }

        return topRight;
    }

    /// <summary>
    /// First spawns the successor, then recycles the piece into the stack it came from. With an end
    /// at x 30, spawn distance 10 and lingering distance 20, the next piece appears when the score
    /// passes 400 and this one is recycled after 500.
    /// </summary>
    IEnumerator RecyclePlatform(GameObject obj, float right, RecycleList platformStack)
    {
        //recycles the platform after a certain distance away from the end position.
        yield return new WaitUntil(() => PlayerController.instance.score > (right + platformSpawnDistance) * 10);

        SpawnGround();

        yield return new WaitUntil(() => PlayerController.instance.score > (right + platformLingeringDistance) * 10);

        platformStack.Recycle(obj);
    }

    /// <summary>
    /// Overload for objects that sit in no active pool, which are only hidden.
    /// </summary>
    IEnumerator RecyclePlatform(GameObject obj, float right)
    {
        //recycles the platform after a certain distance away from the end position.
        yield return new WaitUntil(() => PlayerController.instance.score > (right + platformSpawnDistance) * 10);
        SpawnGround();
        yield return new WaitUntil(() => PlayerController.instance.score > (right + platformLingeringDistance) * 10);
        obj.SetActive(false);
    }

    /// <summary>
    /// ClearPlatforms hides the default kit and nulls lastSpawned, so it must run first; the chain
    /// is then rebuilt from the starting platform.
    /// </summary>
    public void Reset()
    {
        ClearPlatforms();

        defaultKit.SetActive(true);

        lastSpawned = defaultKit;

        for (int i = 0; i < preSpawnedKits; i++)
        {
            SpawnGround();
        }
    }

    /// <summary>
    /// Hides every pooled piece and door, empties both active pools and resets the kit and
    /// transition state. The door and transition loops are skipped in debug mode, where no doors
    /// were created.
    /// </summary>
    public void ClearPlatforms()
    {
        for (int i = 0; i < speedPlatformStack.Length; i++)
        {
            kits[i].isSpawned = false;

            int count = speedPlatformStack[i].Count();
            for (int p = 0; p < count; p++)
            {
                speedPlatformStack[i][p].SetActive(false);
            }

            if (debugKit == null)
            {
                //Reset the transition doors
                for (int p = 0; p < toTransitions[i].Length; p++)
                {
                    toTransitions[i][p].SetActive(false);
                    fromTransitions[i][p].SetActive(false);
                }

                count = transitionPlatformStack[i].Length;
                for (int p = 0; p < count; p++)
                {
                    for (int u = 0; u < transitionPlatformStack[i][p].Count(); u++)
                    {
                        transitionPlatformStack[i][p][u].SetActive(false);
                    }
                }
            }
        }

        activeSpeedPlatformStack.Clear();
        activeTransitionStack.Clear();

        lastSpawned = null;
        defaultKit.SetActive(false);

        lastAddedKitIndex = 0;
        transitionType = -1;
        transitionDifficulty = -1;

        // Stops pending RecyclePlatform coroutines so they cannot spawn ground or recycle pieces
        // after the clear.
        StopAllCoroutines();
    }
}
