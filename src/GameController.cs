/*
 * Acts as the central game controller. It holds shared static state (game state, pause, per-frame
 * input flag), the coin total and the round flow. Die counts the round, then chooses FullReset for
 * normal runs or ChallengeReset inside a challenge level. Both resets reset the shared systems and
 * then call PreGameTasks, which reloads coins, runs interstitial timing and banner ads, and
 * reschedules notifications. Challenge levels start through StartChallengeLevel and end through
 * QuitChallengeMode, and both finish by calling Die.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;
using Stats;
using System;

public class GameController : MonoBehaviour
{
    /// <summary>
    /// Set in Awake. A second copy destroys only its own component, not its GameObject.
    /// </summary>
    public static GameController instance;
    public static bool PAUSE = false;
    public static GameStates currentState = GameStates.MAIN_MENU;
    /// <summary>
    /// Cleared in every LateUpdate, so it only marks input as consumed within the current frame.
    /// </summary>
    public static bool InputConsumed = false;

    public GameObject PlatformCoin;
    private int coins;
    public Text[] coinCounterText;
    public int unlockCost = 1000;
    public int interstitialTimer = 90;
    public int scoreThreshold = 1000;
    public bool shortGamesAdOffsets;
    [Tooltip("Allows you to soften ad frequency on shorter runs EG. X short runs = Interstitial Ad Turn. 0 = no ads on short runs")]
    public int shortGameDeathRatio = 3;
    static int successiveShortGames = 0;
    public static int totalRoundsPlayed;
    [SerializeField]
    int roundNumberToShowFPP;
    [SerializeField]
    int roundNumberToShowRateMe;
    bool isResetting = false;

    [SerializeField]
    EmojiHandler[] emojiHandlers;

    /// <summary>
    /// Static and true at launch, so the first PreGameTasks call of each app run always writes a
    /// fresh interstitial deadline. Time.unscaledTime restarts from zero each launch, while
    /// PlayerPrefs keeps the old deadline.
    /// </summary>
    static bool shouldResetInterstitialTime = true;

    public GameObject waterPFXPrefab;
    public GameObject sandPFXPrefab;
    public GameObject lavaPFXPrefab;
    public GameObject acidPFXPrefab;

    public AudioMixerSnapshot defaultAudioSnapshot;
    public AudioMixerSnapshot caveAudioSnapshot;

    /// <summary>
    /// Chooses which reset Die runs.
    /// </summary>
    bool inChallengeLevel = false;

    public Transform poolContainer;

    //Notifications
    string TitleText;
    public string[] CoinNotificationText;
    string EnoughCoinsToUnlock;
    public string[] MonkeyFactNotifications;
    string ThreeDaysNoPlay;
    [SerializeField]
    string[] notificationSounds;

    /// <summary>
    /// Any increase is also added to the round's coin tally; spending does not reduce it. For
    /// example, going from 40 to 45 adds 5. Every set updates the label, plays the coin sound and
    /// pop, and writes "Coins" to PlayerPrefs.
    /// </summary>
    public int CoinParam
    {
        get { return coins; }
        set
        {
            if(value > coins)
            {
                PlayerController.instance.coinsCollectedThisRound += value - coins;
            }
            coins = value;
            MonkeyUIController.instance.SetCoinsText(coins.ToString());
            AudioController.Play("Coin");
            if (CoinAnimation.m_anim)
                CoinAnimation.m_anim.Play("Pop");
            PlayerPrefs.SetInt("Coins", coins);
        }
    }

    // Use this for initialization
    void Awake()
    {
        if (!instance)
        {
            instance = this;
        }
        else
        {
            Destroy(this);
        }
    }

    private void Start()
    {
        EnterChallengeLevel.Init();
        AudioController.SetGlobalVolume(PlayerPrefs.GetInt("Mute", 1));
        PreGameTasks();
        if (PlayerPrefs.GetInt("HasAcceptedNotiPopup", 0) == 1)
        {
            NotificationManager.Init();
        }
    }

    void PreGameTasks()
    {
        totalRoundsPlayed = PlayerPrefs.GetInt("RoundsPlayed");

        //FPP & Rate Me Popup
        if (totalRoundsPlayed == roundNumberToShowFPP && PlayerPrefs.GetInt("FPPTime") == 0 && PlayerPrefs.GetInt("HasFPP") != 1)
        {
            UIHandler.instance.PopupFPP();
        }

        // Loaded into the field directly, so reloading does not play the coin sound or add to the
        // round tally the way CoinParam would.
        coins = PlayerPrefs.GetInt("Coins");
        MonkeyUIController.instance.SetCoinsText(coins.ToString());
        
        // "Interstitial" holds a deadline in seconds of Time.unscaledTime. For example, with a
        // deadline of 120 at time 130, an ad shows if one is ready. The input blocker stays up
        // until either ad callback clears it.
        if (PlayerPrefs.GetInt("Interstitial", 0) < (int)Time.unscaledTime)
        {
            if(AdManager.HZInitialized() && AdManager.InterstitialAdAvailable())
            {
                InputBlocker.instance.SetActive(true);
                AdManager.ShowIntersitialAd(() => InputBlocker.instance.SetActive(false), () => InputBlocker.instance.SetActive(false));
            }
        }

        // The deadline is renewed once it has passed, or on the first call of the run. For
        // example, with interstitialTimer 90 at time 130, the new deadline is 220.
        if ((PlayerPrefs.GetInt("Interstitial", interstitialTimer * 2) - Time.unscaledTime) <= 0 || shouldResetInterstitialTime)
        {
            PlayerPrefs.SetInt("Interstitial", (int)Time.unscaledTime + interstitialTimer);
            PlayerPrefs.Save();
            shouldResetInterstitialTime = false;
        }

        // "noAds" is set to 1 by the first-purchase package.
        if (RemoteSync.BannerAdEnabled && PlayerPrefs.GetInt("noAds") == 0)
        {
            AdManager.ShowBannerAd();
        }
        if(PlayerPrefs.GetInt("HasAcceptedNotiPopup", 0) == 1)
        {
            // Existing notifications are cancelled first, so repeated rounds do not stack copies
            // of the same reminders.
            NotificationManager.CancelAllNotifications();
            // The text is picked before scheduling, so each schedule uses newly chosen strings.
            UpdateNotificationText();
            SendNotifications();
        }
    }

    // Update is called once per frame LateUpdate runs after all other updates are complete
    void LateUpdate()
    {
        // Pressing the 9 key adds 100 coins through CoinParam, so the label, round tally and saved
        // total all update.
        if(Input.GetKeyDown(KeyCode.Alpha9))
        {
            CoinParam += 100;
        }
        InputConsumed = false;
    }

    /// <summary>
    /// Handles Player Dying
    /// </summary>
    public void Die()
    {
        defaultAudioSnapshot.TransitionTo(0.3f);
        // This count is saved before the reset; PreGameTasks then reads it to decide whether to
        // show the first-purchase offer.
        totalRoundsPlayed++;
        PlayerPrefs.SetInt("RoundsPlayed", totalRoundsPlayed);

        // Experience is updated here only when the round had not already reached EOR.
        if (currentState != GameStates.EOR)
        {
            PlayerController.instance.UpdateEXP(false);
        }

        // The state is set to SOR before resetting, so GroundScorer sees the start of a round and
        // moves tipped platforms back into their kits.
        currentState = GameStates.SOR;
        //Cheap, and a pretty easy system for now.
        if (!inChallengeLevel)
        {
            FullReset();
        }
        else
        {
            ChallengeReset();
        }
    }

    public void StartChallengeLevel(GameObject prefab)
    {
        GroundSpawner.instance.ClearPlatforms();

        Vector2 startPos = GroundSpawner.instance.getTopRightPos();
        GroundSpawner.instance.SpawnNewPlatform(prefab, true);

        inChallengeLevel = true;
        currentState = GameStates.SOR;

        // The platform total comes from the spawned level's right edge. For example, a top-right x
        // of 23.7 gives 23 × 10 = 230.
        UIChallengeScoreUpdater.inst.SetTotalPlatforms(Mathf.FloorToInt(GroundSpawner.instance.getTopRightPos().x) * 10);

        UIHandler.instance.UpdateUI();
        MonkeyUIController.instance.gameUIController.SetChallengeUI();
        // inChallengeLevel is already true, so Die runs ChallengeReset. It also counts as a played
        // round.
        Die();
    }

    public void QuitChallengeMode()
    {
        // Cleared before Die so that FullReset runs instead of ChallengeReset.
        inChallengeLevel = false;

        Destroy(ChallengeModePrefab.inst.gameObject);

        MonkeyUIController.instance.gameUIController.SetGameUI();
        Die();
    }

    public void QuitChallengeMode(bool showLevelSelect)
    {
        // Read first, since QuitChallengeMode destroys the object that holds it.
        challengeTypes type = ChallengeModePrefab.inst.challengeType;
        QuitChallengeMode();

        if (showLevelSelect)
        {
            ChallengeModeLevelSelect.Get(type).SetActive(true);
        }
    }

    void FullReset()
    {
        // The score is saved before it is zeroed; ChallengeReset skips this save.
        PlayerController.instance.SaveScore();
        PlayerController.instance.score = 0;

        UIHandler.instance.UpdateUI();

        GroundSpawner.instance.Reset();
        CameraScript.instance.Reset();
        SkyBoxTile.instance.Reset();
        JackpotBonus.instance.Reset();
        PlayerController.instance.ResetPlayers();

        if (!AudioController.IsPlaying("Amb_Jungle"))
            AudioController.Play("Amb_Jungle");

        if (AudioController.IsPlaying("Amb_Cave"))
            AudioController.Stop("Amb_Cave");

        defaultAudioSnapshot.TransitionTo(0.3f);

        PreGameTasks();

        AudioController.Stop("Underwater_Loop");

        AudioController.SetCategoryVolume("SFX", 1f);
        AudioController.SetCategoryVolume("VO", 1f);
    }

    void ChallengeReset()
    {
        PlayerController.instance.score = 0;

        UIHandler.instance.UpdateUI();

        CameraScript.instance.Reset();
        SkyBoxTile.instance.Reset();
        JackpotBonus.instance.Reset();
        PlayerController.instance.ResetPlayers();

        if (AudioController.IsPlaying("Amb_Jungle"))
            AudioController.Stop("Amb_Jungle");

        if (!AudioController.IsPlaying("Amb_Cave"))
            AudioController.Play("Amb_Cave");

        caveAudioSnapshot.TransitionTo(0.3f);

        PreGameTasks();

        AudioController.Stop("Underwater_Loop");

        AudioController.SetCategoryVolume("SFX", 1f);
        AudioController.SetCategoryVolume("VO", 1f);

        // Toggling the prefab runs OnDisable and OnEnable on its children. GroundScorer uses
        // OnDisable to lay landed platforms back where they were placed, so the level replays from
        // its start.
        ChallengeModePrefab.inst.gameObject.SetActive(false);
        ChallengeModePrefab.inst.gameObject.SetActive(true);
        UIChallengeScoreUpdater.inst.UpdateText("0");
    }

    public void Pause()
    {
        StartCoroutine(PauseRoutine());
    }
    
    /// <summary>
    /// A reminder about unlocking is scheduled one hour ahead only when coins reach unlockCost and
    /// some character is still locked. The second notification, two days ahead, is always
    /// scheduled. Each sound is picked at random, or stays empty when no sounds are set.
    /// </summary>
    void SendNotifications()
    {
        if (PlayerPrefs.GetInt("HasAcceptedNotiPopup", 0) == 1)
        {
            string notificationSound = string.Empty;

            if (CoinParam >= unlockCost && !PlayerController.instance.AllCharactersUnlocked())
            {
                notificationSound = (notificationSounds.Length > 0) ? notificationSounds[UnityEngine.Random.Range(0, notificationSounds.Length)] : notificationSound;
                NotificationManager.ScheduleGenericNotification(TitleText, EnoughCoinsToUnlock, DateTime.Now.AddHours(1), notificationSound);
            }
            notificationSound = (notificationSounds.Length > 0) ? notificationSounds[UnityEngine.Random.Range(0, notificationSounds.Length)] : notificationSound;
            NotificationManager.ScheduleGenericNotification(TitleText, ThreeDaysNoPlay, DateTime.Now.AddDays(2), notificationSound);
        }
    }

    /// <summary>
    /// CoinNotificationText and MonkeyFactNotifications must each hold at least one entry; an empty
    /// array makes index 0 out of range.
    /// </summary>
    public void UpdateNotificationText()
    {
        TitleText = Localisation.Inst.GetLocalisedString("Monkey Ropes");
        EnoughCoinsToUnlock = Localisation.Inst.GetLocalisedString(CoinNotificationText[UnityEngine.Random.Range(0, CoinNotificationText.Length)]);
        ThreeDaysNoPlay = Localisation.Inst.GetLocalisedString(MonkeyFactNotifications[UnityEngine.Random.Range(0, MonkeyFactNotifications.Length)]);
    }

    public IEnumerator PauseRoutine()
    {
        // Waiting for the end of the frame lets the current frame finish at its old time scale.
        // The toggle then sends any positive scale, such as 0.5, to 0, and 0 back to 1.
        yield return new WaitForEndOfFrame();

        if (Time.timeScale > 0)
        {
            Time.timeScale = 0;
            PAUSE = true;
        }
        else if (Time.timeScale == 0)
        {
            Time.timeScale = 1;
            PAUSE = false;
        }
    }

    public void SetGameStateCharacterSelect()
    {
        currentState = GameStates.CHARSELECT;
    }

    private void OnGUI()
    {
        if(Input.touchCount > 2)
        {
            // Shown while three or more touches are down. For example, a frame of 0.02 s reads as
            // 50.
            GUI.Label(new Rect(Screen.width - 30, 0, 50, 50), "FPS = " + Mathf.Round(1f / Time.unscaledDeltaTime).ToString());
        }
    }

    public void RecyclePFXAfterSeconds(GameObject obj, float seconds)
    {
        // WaitForSecondsRealtime ignores Time.timeScale, so the effect is still recycled while the
        // game is paused.
        StartCoroutine(WaterRendererCoroutineFix(obj, seconds));
    }

    public IEnumerator WaterRendererCoroutineFix(GameObject obj, float seconds)
    {
        //Solution to issue of Unity not cleaning up the PFX from the water after a while.
        yield return new WaitForSecondsRealtime(seconds);
        //This is a temporary fix to an issue with unity.
        PoolManager.Recycle(obj);
    }

    void UnlockCharacter(int _id)
    {
        // The skin is found by the name at index _id in skinInfo. The purchase is saved before the
        // character is removed from the unlockable list.
        SkinManager.UnlockChar(PlayerController.instance.skinInfo[_id].name);
        SkinManager.SavePurchases();

        PlayerController.instance.RemoveCharacterFromUnlockables(_id);
    }
}
