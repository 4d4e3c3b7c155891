using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SocialPlatforms;
using UnityEngine.UI;
using UnityEngine.Events;

public class PlayerController : MonoBehaviour
{
    //PlayerObject[1] will serve as the trailing player
    public PlayerObject[] Players = new PlayerObject[2];

    //using a static instance makes it easier to call functions from other scripts
    public static PlayerController instance;

    //we can "grab" the RigidBody component and so we can call its functions to manipulate velocity and gravity for each player
    private Rigidbody2D[] playerRigidBodys = new Rigidbody2D[2];

    //the playerTurn makes it so that they take turns when moving the frog
    private int playerTurn = 0;

    private Vector3[] playerPositions = new Vector3[2];

    private float maxVelocityTime = 0.2f;
    private float velocityPerFrame;

    //rope length is now determined by player level, will effect how frequently you should move
    public float ropeLen = 20;
    public float maxRopePull = 40;
    public float ropeTolerance = 10;

    private LineRenderer lineRend;

    public GameObject scorePopupPrefab;

    private Vector3 defaultScoreFontSize;

    public GameObject playerModel;
    public RuntimeAnimatorController animatorControllerPref;

    int lastJump = 0;

    int m_score = 0;
    public int score { 
        get 
        {
            return m_score;
        }
        set 
        {
            StartCoroutine(UpdateScoreText(m_score, value, (value - m_score)*.002f));
            m_score = value;

            if(m_score > PlayerPrefs.GetInt("HighScore"))
            {
                PlayerPrefs.SetInt("HighScore", m_score);
                highScoreBeaten = true;
            }

            PlayerPrefs.Save();
        } 
    }

    public GameSkin[] skinInfo;
    public static int currentSkin = 0;

    bool highScoreBeaten = false;

    public static bool CanJump = true;

    private int currentExp = 0;
    private float timeStayingStill = 0;
    private float stretchTime = 0;

    private void OnValidate()
    {
        for (int n = 0; n < skinInfo.Length; n++)
        {
            if(skinInfo[n].explodyBitsColors == null || skinInfo[n].explodyBitsColors.Length != 2)
            {
                skinInfo[n].explodyBitsColors = new Color[2];
            }
            if (skinInfo[n].explodyBitsColors2 == null || skinInfo[n].explodyBitsColors2.Length != 2)
            {
                skinInfo[n].explodyBitsColors2 = new Color[2];
            }
            if (skinInfo[n].puffColors == null || skinInfo[n].puffColors.Length != 2)
            {
                skinInfo[n].puffColors = new Color[2];
            }
            if (skinInfo[n].puffColors2 == null || skinInfo[n].puffColors2.Length != 2)
            {
                skinInfo[n].puffColors2 = new Color[2];
            }
            for (int j = 0; j < 2; j++)
            {
                if (skinInfo[n].explodyBitsColors[j].IsEmpty())
                {
                    skinInfo[n].explodyBitsColors[j] = skinInfo[0].explodyBitsColors[j];
                }
                if (skinInfo[n].explodyBitsColors2[j].IsEmpty())
                {
                    skinInfo[n].explodyBitsColors2[j] = skinInfo[0].explodyBitsColors2[j];
                }
                if (skinInfo[n].puffColors[j].IsEmpty())
                {
                    skinInfo[n].puffColors[j] = skinInfo[0].puffColors[j];
                }
                if (skinInfo[n].puffColors2[j].IsEmpty())
                {
                    skinInfo[n].puffColors2[j] = skinInfo[0].puffColors2[j];
                }
            }
        }

        List<GameSkin> newSort = new List<GameSkin>();
        List<GameSkin> hiddenSort = new List<GameSkin>();
        int length = skinInfo.Length;
        for (int i = 0; i < length; i++)
        {
            if (skinInfo[i].rarity == RarityLevel.HIDDEN)
            {
                hiddenSort.Add(skinInfo[i]);
            } else
            {
                newSort.Add(skinInfo[i]);
            }
        }

        for (int i = 0; i < newSort.Count; i++)
        {
            skinInfo[i] = newSort[i];

        }
        for (int i = 0; i < hiddenSort.Count; i++)
        {
            skinInfo[i + newSort.Count] = hiddenSort[i];

        }
    }

    //this ensures that all the other scripts use one PlayerController instance thwyre all sharing code
    void Awake()
    {
        if (instance == null)
        {
            instance = this;

        }
        List<GameSkin> openSort = new List<GameSkin>();
        for (int i = 0; i < skinInfo.Length; i++)
        {
            if (skinInfo[i].rarity != RarityLevel.HIDDEN)
            {
                openSort.Add(skinInfo[i]);
            }
        }
        skinInfo = openSort.ToArray();
    }

    //Start will call for findobjectoftype which looks for objects in the game, and then .GetComponent will get RigidBody2D. 
    //this is useful bc it allows us to access addforce and add velocity to move the frog
    void Start()
    {
        Time.timeScale = 1;
        Time.fixedDeltaTime = 0.02F * Time.timeScale;

        Players = FindObjectsOfType<PlayerObject>();
        playerRigidBodys[0] = Players[0].GetComponent<Rigidbody2D>();
        playerRigidBodys[1] = Players[1].GetComponent<Rigidbody2D>();

        defaultScoreFontSize = MonkeyUIController.instance.gameUIController.scores[0].rectTransform.localScale;

        if(currentSkin == 0) {
            currentSkin = PlayerPrefs.GetInt("LastCharacter");
        }
        for (int i = 0; i < skinInfo.Length; i++) {
            if (string.IsNullOrEmpty(skinInfo[i].death2))
            {
                skinInfo[i].death2 = skinInfo[i].death;
            }
            if (string.IsNullOrEmpty(skinInfo[i].exert2))
            {
                skinInfo[i].exert2 = skinInfo[i].exert;
            }
            if (string.IsNullOrEmpty(skinInfo[i].impact2))
            {
                skinInfo[i].impact2 = skinInfo[i].impact;
            }
            if (string.IsNullOrEmpty(skinInfo[i].jump2))
            {
                skinInfo[i].jump2 = skinInfo[i].jump;
            }
            if (string.IsNullOrEmpty(skinInfo[i].land2))
            {
                skinInfo[i].land2 = skinInfo[i].land;
            }
            if (string.IsNullOrEmpty(skinInfo[i].pain2))
            {
                skinInfo[i].pain2 = skinInfo[i].pain;
            }
            if (skinInfo[i].playerAnimatorController2 == null)
            {
                skinInfo[i].playerAnimatorController2 = skinInfo[i].playerAnimatorController;
            }
            if (skinInfo[i].playerTrail2 == null)
            {
                if (skinInfo[i].playerTrail != null)
                {
                    skinInfo[i].playerTrail2 = skinInfo[i].playerTrail;
                }
                else
                {
                    Debug.LogError("ERROR: No playerTrail set for " + skinInfo[i].name + " character!");
                }
            }
            if (skinInfo[i].ropeOffset2 == Vector2.zero)
            {
                skinInfo[i].ropeOffset2 = skinInfo[i].ropeOffset;
            }
            if (skinInfo[i].isFree)
            {
                SkinManager.UnlockChar(skinInfo[i].name);
            }
        }
        SetSkin(currentSkin);

        coinsCollectedThisRound = 0;

        for(int i = 0; i < skinInfo.Length; i++)
        {
            if (SkinManager.unlockedCharacters.Contains(skinInfo[i].name))
            {
                continue;
            }

            switch (skinInfo[i].rarity)
            {
                case RarityLevel.COMMON:
                    commons.Add(i);
                    break;
                case RarityLevel.UNCOMMON:
                    uncommons.Add(i);
                    break;
                case RarityLevel.RARE:
                    rares.Add(i);
                    break;
                case RarityLevel.EPIC:
                    epics.Add(i);
                    break;
            }
        }
        SetScore(0);
    }

    private bool connected = true;

    void Update()
    {
        if (GameController.PAUSE)
        {
            return;
        }

        float distance = Vector3.Distance(Players[0].transform.position, Players[1].transform.position);
        Color ropeColor = new Color();

        if (distance < ropeLen)
        {
            ropeColor = Color.grey;
        }
        else
        {
            ropeColor = Color.Lerp(new Color(0,1, 0), new Color(1, 0,0), (distance - ropeLen) / (ropeTolerance));
        }

#if !UNITY_IOS
        if (Input.GetKeyDown(KeyCode.Right))
            NextSkin();

        if (Input.GetKeyDown(KeyCode.Left))
            PreviousSkin();

        if (Input.GetKeyDown(KeyCode.U))
        {
            for (int i = 0; i < skinInfo.Length; i++)
            {
                SkinManager.UnlockChar(skinInfo[i].name);
            }
            SkinManager.SavePurchases();
        }

        if (Input.GetKeyDown(KeyCode.Alpha0))
        {
            //Levelup with 0 key
            currentExp = PlayerLevelController.GetExpRequiredForLevel(PlayerLevelController.GetCurrentLevelFromExp(currentExp) + 1);
        }
#endif
    }

    public void UpdateScore()
    {
        score = Mathf.Max(new int[] { score, (int)Players[0].transform.position.x * 10, (int)Players[1].transform.position.x * 10 });
    }

    public void SetScore(int val)
    {
        m_score = 0;
        score = val;
        foreach (Text scoreText in MonkeyUIController.instance.gameUIController.scores)
            scoreText.text = score.ToString();
    }

    IEnumerator UpdateScoreText(float oldScore, float newScore, float timeToLerp)
    {
        Text[] scoreTexts = MonkeyUIController.instance.gameUIController.scores;
        float timer = 0;
        while (timer < timeToLerp)
        {
            AudioController.Play("Score_Tick");
            timer += Time.deltaTime;
            for(int i = 0; i < scoreTexts.Length; i++)
            {
                string scoreValue = Mathf.Lerp(oldScore, newScore, timer / timeToLerp).ToString("000");
                scoreTexts[i].text = scoreValue;
                if (UIChallengeScoreUpdater.inst != null)
                {
                    UIChallengeScoreUpdater.inst.UpdateText(scoreValue);
                }
                RectTransform rect = scoreTexts[i].rectTransform;
                rect.localScale += Vector3.one * Time.deltaTime * 0.5f;
            }
            yield return null;
        }

        timer = 0;

        Vector3 size = scoreTexts[0].rectTransform.localScale;
        while (timer < timeToLerp * 0.2f)
        {
            timer += Time.deltaTime;

            for (int i = 0; i < scoreTexts.Length; i++)
            {
                scoreTexts[i].rectTransform.localScale = Vector3.Lerp(size, defaultScoreFontSize, timer / (timeToLerp * 0.2f));
            }
            yield return null;
        }
        AudioController.Play("Score_End");
    }

    float pullTimer = 0;
    float stillTime = 0.8f;
    [HideInInspector]
    public bool pullFrame;
    public int coinsCollectedThisRound = 0;

    void FixedUpdate()
    {
        //rope length limitation and is connecting to two frogs
        //This is connceted to the skin also

        if (Players[0].hasJumped && lastJump != 0)
        {
            lastJump = 0;
        }
        else if (Players[1].hasJumped && lastJump != 1)
        {
            lastJump = 1;
        }

        if (!connected)
        {
            if (Players[0].isGrounded && Players[1].isGrounded)
            {
                stretchTime = 0;
                connected = true;
            }
            else
            {
                return;
            }
        }

        float distance = Vector3.Distance(Players[0].transform.position, Players[1].transform.position);

        //this determines the distance needed before the frogs snaps back towards each other.
        if (distance >= ropeLen)
        {

            Vector2  dir = (Players[0].transform.position - Players[1].transform.position).normalized;

            float ropeForce = ((distance - ropeLen) / (ropeTolerance)) * playerRigidBodys[0].mass * 0.5f;

            playerRigidBodys[0].AddForce(-dir * ropeForce, ForceMode2D.Impulse);
            playerRigidBodys[0].velocity = Vector2.ClampMagnitude(playerRigidBodys[0].velocity, maxRopePull);

            if (Players[0].transform.position == playerPositions[0] && Players[0].currentState == PlayerObject.PlayerStates.Grounded && pullFrame
                && Players[1].currentState == PlayerObject.PlayerStates.Falling)
            {
                Vector2 velocity = playerRigidBodys[0].velocity;
                velocity.x = (dir.x) * ropeForce;
                velocity.x *= -1;
                playerRigidBodys[0].velocity = velocity;
            }

            if (Players[0].transform.position == playerPositions[0] && Players[0].currentState == PlayerObject.PlayerStates.Falling && pullFrame
                && Players[1].currentState == PlayerObject.PlayerStates.Jumping)
            {
                Vector2 velocity = playerRigidBodys[0].velocity;
                velocity.y = ropeForce;
                playerRigidBodys[0].velocity = velocity;
            }


            playerRigidBodys[1].AddForce(dir * ropeForce, ForceMode2D.Impulse);
            playerRigidBodys[1].velocity = Vector2.ClampMagnitude(playerRigidBodys[1].velocity, maxRopePull);

            if (Players[1].transform.position == playerPositions[1] && Players[1].currentState == PlayerObject.PlayerStates.Grounded && pullFrame
                && Players[0].currentState == PlayerObject.PlayerStates.Falling)
            {
                Vector2 velocity = playerRigidBodys[1].velocity;
                velocity.x = (dir.x) * ropeForce;
                playerRigidBodys[1].velocity = velocity;
            }

            if (Players[1].transform.position == playerPositions[1] && Players[1].currentState == PlayerObject.PlayerStates.Falling && pullFrame
                 && Players[0].currentState == PlayerObject.PlayerStates.Jumping)
            {
                Vector2 velocity = playerRigidBodys[1].velocity;
                velocity.y = ropeForce;
                playerRigidBodys[1].velocity = velocity;
            }

            if (playerPositions[0] == Players[0].transform.position && playerPositions[1] == Players[1].transform.position && distance > ropeLen * 1.1f)
            {
                timeStayingStill += Time.fixedDeltaTime;
                if (timeStayingStill > 3)
                {
                    Players[0].Die("Died by streched for too long");
                    Players[1].Die("Died by streched for too long");
                }
            }

            pullFrame = true;
            playerPositions[0] = Players[0].transform.position;
            playerPositions[1] = Players[1].transform.position;
        }
        else
        {
            pullFrame = false;
            timeStayingStill = 0;
            stretchTime = 0;
        }
    }

    public void KillBothPlayers(string _reason)
    {
        Players[0].Die(_reason);
        Players[1].Die(_reason);
        AudioController.Play("Jungle_Death");
        AudioController.Stop("Underwater_Loop");
        AudioController.SetCategoryVolume("SFX", 1);
        AudioController.SetCategoryVolume("VO", 1);
    }

    public void ResetPlayers()
    {
        Players[0].Reset();
        Players[1].Reset();
    }

    public void SaveScore()
    {
        if (ChallengeModePrefab.inst == null)
        {
            if (highScoreBeaten)
            {
                string leaderBoardID = "YOUR_LEADERBOARD_ID";
                Social.ReportScore(m_score, leaderBoardID, (bool didSucceed) => { });

                if (m_score > 1500)
                {
                    GameCenterHandler.UnlockAchievement("YOUR_ACHIEVEMENT_ID_1500");
                }
                if (m_score > 3000)
                {
                    GameCenterHandler.UnlockAchievement("YOUR_ACHIEVEMENT_ID_3000");
                }
            }
        }
        highScoreBeaten = false;
        coinsCollectedThisRound = 0;
    }

    public void ResetCanJump()
    {
        CanJump = true;

        Players[playerTurn].Stop();
        playerTurn++;
        if (playerTurn > Players.Length - 1)
        {
            playerTurn = 0;
        }
        Players[playerTurn].Stop();
    }

    public void NextSkin()
    {
        currentSkin++;

        if (currentSkin == skinInfo.Length)
        {
            currentSkin = 0;
        }

        SetSkin(currentSkin);
    }

    public void PreviousSkin()
    {
        currentSkin--;

        if (currentSkin == -1)
        {
            currentSkin = (skinInfo.Length - 1);
        }
        SetSkin(currentSkin);
    }

    public GameSkin GetCurrentSkinInfo()
    {
        return skinInfo[currentSkin];
    }

    public void SetSkin(int skinID)
    {
        currentSkin = skinID;

        PlayerPrefs.SetInt("LastCharacter", currentSkin);
        PlayerPrefs.Save();

        Players[0].SwapSkin();
        Players[1].SwapSkin();

        ShareScreenSet.Inst.SetCharacterArt();

        Rope.instance.SetRopeMat(skinInfo[currentSkin].ropeMat);
        Rope.instance.ropeOffset = skinInfo[currentSkin].ropeOffset;
        Rope.instance.ropeOffset2 = skinInfo[currentSkin].ropeOffset2;
        Rope.instance.lineWidth = skinInfo[currentSkin].ropeWidth;
        Rope.instance.UVScrollRate = skinInfo[currentSkin].UVScrollRate;
        Rope.instance.needsFlip = skinInfo[currentSkin].ropeNeedsFlip;

        currentExp = PlayerPrefs.GetInt(EXPString + skinInfo[currentSkin].name, 0);
        int currentLevel = PlayerLevelController.GetCurrentLevelFromExp(currentExp);
        ropeLen = PlayerLevelController.GetLevelData(currentLevel).ropeLen;
        maxRopePull = PlayerLevelController.GetLevelData(currentLevel).maxPullSpeed;

        Rope.instance.SetRopeRenderLen(ropeLen);
    }

    public GameSkin GetSkinByName(string name)
    {
        for (int i = 0; i < skinInfo.Length; i++)
        {
            if (skinInfo[i].name.Replace(",", string.Empty).Replace(" ", string.Empty).Equals(name))
            {
                return skinInfo[i];
            }
        }
        return null;
    }

    public GameSkin GetSkinBySkinName(string name)
    {
        for (int i = 0; i < skinInfo.Length; i++)
        {
            if (skinInfo[i].name.Equals(name))
            {
                return skinInfo[i];
            }
        }
        return null;
    }

    public void SetGravityMod(float gravityMod)
    {
        //Set default gravity for character gravityScale
        PlayerObject.gravityModifier = gravityMod;

        //we set gravity to each playerRigidBody so that in every FIXED FRAME we are applying gravity to the two individual frogs
        playerRigidBodys[0].gravityScale = gravityMod;
        playerRigidBodys[1].gravityScale = gravityMod;
    }

    public void SetGravityMod(string gravityMod)
    {
        SetGravityMod(float.Parse(gravityMod));
    }

    public void SetTimeScale(float scale)
    {
        Time.timeScale = scale;
    }

    public void DeletePrefs()
    {
        PlayerPrefs.DeleteAll();
    }

    public int GetCurrentExp()
    {
        return currentExp;
    }

    private const string EXPString = "PlayerEXP_";

    public void UpdateEXP(bool updateSlider = true)
    {
        LevelData oldLevelData = PlayerLevelController.GetLevelData(PlayerLevelController.GetCurrentLevelFromExp(currentExp));
        LevelData newLevelData = PlayerLevelController.GetLevelData(PlayerLevelController.GetCurrentLevelFromExp(currentExp) + 1);
        int oldExp = currentExp;
        currentExp += m_score / 10;
        PlayerPrefs.SetInt(EXPString+skinInfo[currentSkin].name, currentExp);

        if (updateSlider)
        {
            float startLerp = (float)(oldExp - oldLevelData.expRequiredForLevel) / (newLevelData.expRequiredForLevel - oldLevelData.expRequiredForLevel);
            float endLerp = (float)(currentExp - oldLevelData.expRequiredForLevel) / (newLevelData.expRequiredForLevel - oldLevelData.expRequiredForLevel);

            EndOfRound.instance.UpdateEXPSlider(startLerp, endLerp, 0.25f);
        }
    }

    public void RemoveCharacterFromUnlockables(int characterID)
    {
        if (commons.Contains(characterID))
        {
            commons.Remove(characterID);
        }
        if (uncommons.Contains(characterID))
        {
            uncommons.Remove(characterID);
        }
        if (rares.Contains(characterID))
        {
            rares.Remove(characterID);
        }
        if (epics.Contains(characterID))
        {
            epics.Remove(characterID);
        }
    }

    public bool AllCharactersUnlocked()
    {
        return uncommons.Count == 0 && commons.Count == 0 && rares.Count == 0 && epics.Count == 0;
    }

    public int NumRemainingCharactersToUnlock()
    {
        return uncommons.Count + commons.Count + rares.Count + epics.Count;
    }

    [System.NonSerialized]
    public List<int> commons = new List<int>();
    [System.NonSerialized]
    public List<int> uncommons = new List<int>();
    [System.NonSerialized]
    public List<int> rares = new List<int>();
    [System.NonSerialized]
    public List<int> epics = new List<int>();

    public void Unlock(RarityLevel level, bool eor = false)
    {
        string name = string.Empty;
        if(level == RarityLevel.COMMON)
        {
            if(instance.commons.Count == 0)
            {
                Unlock(RarityLevel.UNCOMMON, eor);
                return;
            }
            CharacterReroll.SkinIndex = UnityEngine.Random.Range(0, instance.commons.Count);
            CharacterReroll.Collection = instance.commons;
        }
        if (level == RarityLevel.UNCOMMON)
        {
            if (instance.uncommons.Count == 0)
            {
                if (instance.commons.Count == 0)
                {
                    Unlock(RarityLevel.RARE, eor);
                } else
                {
                    Unlock(RarityLevel.COMMON, eor);
                }
                return;
            }
            CharacterReroll.SkinIndex = UnityEngine.Random.Range(0, instance.uncommons.Count);
            CharacterReroll.Collection = instance.uncommons;
        }
        if (level == RarityLevel.RARE)
        {
            if (instance.rares.Count == 0)
            {
                if (instance.uncommons.Count == 0 && instance.commons.Count == 0)
                {
                    Unlock(RarityLevel.EPIC, eor);
                } else
                {
                    Unlock(RarityLevel.UNCOMMON, eor);
                }
                return;
            }
            CharacterReroll.SkinIndex = UnityEngine.Random.Range(0, instance.rares.Count);
            CharacterReroll.Collection = instance.rares;
        }
        if (level == RarityLevel.EPIC)
        {
            if (instance.epics.Count == 0 || (!UIHandler.CanUnlockFppChar && instance.epics.Count == 1))
            {
                // Nothing below epic is left either, so there is nothing to unlock.
                if (instance.rares.Count + instance.uncommons.Count + instance.commons.Count > 0)
                    Unlock(RarityLevel.RARE, eor);
                return;
            }
            CharacterReroll.SkinIndex = UnityEngine.Random.Range(0, epics.Count);
            CharacterReroll.Collection = epics;
            while (!UIHandler.CanUnlockFppChar && skinInfo[epics[CharacterReroll.SkinIndex]].name == "Dragon")
            {
                CharacterReroll.SkinIndex = UnityEngine.Random.Range(0, epics.Count);
                CharacterReroll.Collection = epics;
            }
        }
        int id = CharacterReroll.Id;
        RewardMeshSpawner.instance.SetObjectsToSpawn(skinInfo[id].player1Model, skinInfo[id].player2Model, skinInfo[id].name);
        name = instance.skinInfo[id].name;
        RewardMeshSpawner.instance.transform.parent.gameObject.SetActive(true);
        if (eor)
        {
            RewardMeshSpawner.instance.equipNowButton.onClick.RemoveAllListeners();
            RewardMeshSpawner.instance.equipNowButton.onClick.AddListener(() =>
            {
                SetSkin(id);
                GameController.instance.Die();
                CharacterReroll.Inst.ConfirmUnlock();
            });
        }
    }
}
