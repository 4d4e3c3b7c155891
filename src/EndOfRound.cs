/*
 * Drives the end-of-round screen. OnEnable decides which buttons look locked, from coins against
 * unlockCost, the spin wheel's readiness, the jackpot turn counter and ad availability, then
 * animates the coin and jackpot sliders. The jackpot path runs JackpotbuttonPress, then Yes to
 * play a video ad, then AdSuccess and createJackpotIllusion, which multiply this round's coins.
 * UnlockRandomCharacter spends coins on a weighted random rarity roll. Counters persist in
 * PlayerPrefs under JackpotTurns, TotalUnlocks and FreecoinTime, and OnDisable counts one jackpot
 * turn down as the screen closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class EndOfRound : MonoBehaviour {
    /// <summary>
    /// Set in Awake; the most recently awoken screen wins.
    /// </summary>
    public static EndOfRound instance = null;

    public Slider jackPotSlider;                                    //Client-side slider for turns until jackpot.   
    public Slider coinSlider;                                       // Client-side Slider for unlocking characters
    public Button jackPotButton;                                      //Jackpot Button
    private int turnsUntilJackpot;                                  //Turns until jackpot
    public int turnsBetweenJackpot = 10;                            //Turns between jackpot
    public GameObject jackPotPanel;
    public Text jackPotResultText;

    public Text addedCoinsResultText;
    public Text[] gameOverText;
    public GameObject multiplierObject;


    [SerializeField]
    private Text[] MultiplierTextContainers;
    [SerializeField]
    private Text CollectedCoins;
    public GameObject scrollRectContents;
    public ScrollRect scroll;

    public Button unlockCharButton;
    /// <summary>
    /// Written only when an unlock is refused, and holds the coin shortfall shown to the player.
    /// </summary>
    public static int valRemaining = 0;
    /// <summary>
    /// Read from GameController on each access, so a change to the cost applies at the next check.
    /// </summary>
    private int unlockCost { get { return GameController.instance.unlockCost; } }
    [SerializeField]
    private Text unlockCharCost;
    /// <summary>
    /// Static total of character unlocks, loaded from TotalUnlocks in Awake and raised by one per
    /// unlock; it gates rarities through rarityUnlocks.
    /// </summary>
    public static int characterUnlocks = 0;
    /// <summary>
    /// Both arrays are indexed by RarityLevel as an int: rarityUnlocks[i] is the total unlock count
    /// needed before tier i can be rolled, and unlockChance[i] is the threshold that a 0 to 100
    /// roll is tested against, in ascending order.
    /// </summary>
    public int[] rarityUnlocks;
    public int[] unlockChance;

    [Header("Wheel Spin")]

    //The Wheel spin text and button.
    [SerializeField]
    private Text txtWheelSpinTimer;
    [SerializeField]
    private Button spinWheelButton;
    private TimeSpan timeTilNextSpin;

    [Header("Incentivized Share")]
    [SerializeField]
    private Button shareButton;
    [SerializeField]
    private GameObject freeCoinShareContents;
    /// <summary>
    /// Time the screen opened; GiveShareReward compares it with the stored cooldown end.
    /// </summary>
    private DateTime enabledTime;

    private static UnityAction sb;

    private void Awake()
    {
        instance = this;
        characterUnlocks = PlayerPrefs.GetInt("TotalUnlocks");
        jackPotSlider.value = PlayerPrefs.GetInt("JackpotTurns", turnsBetweenJackpot);
        // The slider shows the fraction of the unlock still to earn: 250 coins against a 1000 cost
        // gives 1 - 0.25 = 0.75, and any amount at or above the cost gives 0.
        coinSlider.value = 1 - Mathf.Clamp((float)GameController.instance.CoinParam / unlockCost, 0, 1);

        // Every press reports the achievement, whether or not the unlock then succeeds.
        unlockCharButton.onClick.AddListener(() => { GameCenterHandler.UnlockAchievement("ACHIEVEMENT_ID"); });
    }

    private void OnEnable()
    {
        // With coins this round the triple-coins offer opens; otherwise the cross-promo icon is
        // shown at crossPromoIconPosition.
        if (PlayerController.instance.coinsCollectedThisRound > 0)
            MonkeyUIController.instance.tripleCoinsPopup.gameObject.SetActive(true);
        else
        {
            CrossPromoPopUp.instance.ShowSmallIcon(crossPromoIconPosition);
        }

        AudioController.Play("Fail");
        PlayerController.instance.UpdateEXP();
        PlayerPrefs.SetInt("TotalUnlocks", characterUnlocks);

        if (GameController.instance.CoinParam >= unlockCost)
            unlockCharButton.interactable = true;
        else
        {
            unlockCharButton.interactable = false;
            unlockCharButton.GetComponent<Animator>().Play("IdleLocked");
        }

        if (!MonkeyUIController.instance.spinWheel.Ready)
            spinWheelButton.GetComponent<Animator>().SetBool("IdleLocked", true);
        else
            spinWheelButton.GetComponent<Animator>().SetBool("IdleLocked", false);

        // Outside the editor, the jackpot button is hidden when the ad SDK is not initialised or
        // has no rewarded ad; in the editor it is always shown.
        if ((!AdManager.HZInitialized() || !AdManager.IncentivizedAdAvaialable()) && !Application.isEditor)
        {
            jackPotButton.gameObject.SetActive(false);
        }
        else
        {
            jackPotButton.gameObject.SetActive(true);
        }

        // On the first round the countdown restarts at turnsBetweenJackpot.
        if (GameController.totalRoundsPlayed == 0)
        {
            PlayerPrefs.SetInt("JackpotTurns", turnsBetweenJackpot);
        }

        turnsUntilJackpot = PlayerPrefs.GetInt("JackpotTurns");
        jackPotSlider.maxValue = turnsBetweenJackpot;

        // Started after turnsUntilJackpot is read, because the slider animation targets that
        // value.
        StartCoroutine(LerpSliders(2f));

        //Jackpot Button Logic
        if (turnsUntilJackpot <= 1)
        {
            // The jackpot is offered when at most one turn remains; with no coins this round the
            // button stays pressable but plays the locked look, and pressing it shows the
            // earn-coins message.
            if (AdManager.IncentivizedAdAvaialable() || Application.isEditor)
            {
                jackPotButton.interactable = true;
                if (PlayerController.instance.coinsCollectedThisRound == 0)
                    jackPotButton.GetComponent<Animator>().Play("IdleLocked");
            }
            else
            {
                jackPotButton.interactable = false;
                jackPotButton.GetComponent<Animator>().Play("IdleLocked");
            }
        }
        else
        {
            jackPotButton.interactable = false;
            jackPotButton.GetComponent<Animator>().Play("IdleLocked");
        }

        unlockCharCost.text = unlockCost.ToString();

        //Checks if can grant freecoins.
        if (string.IsNullOrEmpty(PlayerPrefs.GetString("FreecoinTime")))
            PlayerPrefs.SetString("FreecoinTime", DateTime.Now.ToString());

        // FreecoinTime is written with DateTime.ToString and read back with Convert.ToDateTime,
        // both in the current culture; a missing value was set to now just above, so the first
        // visit shows free coins.
        if (DateTime.Now >= Convert.ToDateTime(PlayerPrefs.GetString("FreecoinTime")))
            ShowFreeCoins(true);
        else
            ShowFreeCoins(false);

        enabledTime = DateTime.Now;
    }

    IEnumerator LerpSliders(float lerpTime)
    {
        float timer = 0f;
        var startingCoinVal = coinSlider.value;
        var startingJackpotVal = jackPotSlider.value;
        var endValue = 1 - (float)GameController.instance.CoinParam / unlockCost;
        if (endValue < 0)
            endValue = 0;

        while (timer < lerpTime)
        {
            timer += Time.deltaTime;
            float perc = timer / lerpTime;
            // Targets one turn fewer than stored, because OnDisable takes that turn off when the
            // screen closes: JackpotTurns 5 animates to 4 and saves 4. Mathf.Lerp clamps perc, so
            // a last frame past lerpTime lands exactly on the targets.
            jackPotSlider.value = Mathf.Lerp(startingJackpotVal, turnsUntilJackpot - 1, perc);
            coinSlider.value = (Mathf.Lerp(startingCoinVal, endValue, perc));
            yield return null;
        }
    }

    private void OnDisable()
    {
        // Clamped to the range 0 through turnsBetweenJackpot: after a won jackpot the counter is
        // turnsBetweenJackpot + 1, so 10 + 1 - 1 saves 10 and a full cycle restarts; a counter at
        // 0 stays at 0.
        turnsUntilJackpot = Mathf.Clamp(turnsUntilJackpot - 1, 0, turnsBetweenJackpot);
        PlayerPrefs.SetInt("JackpotTurns", turnsUntilJackpot);
        PlayerPrefs.Save();
        StopCoroutine("LerpSliders");
        // Snaps both sliders to their final values in case the animation was cut short.
        coinSlider.value = 1 - Mathf.Clamp((float)GameController.instance.CoinParam / unlockCost, 0, 1);
        jackPotSlider.value = turnsUntilJackpot;
        CrossPromoPopUp.instance.RemoveSmallIcon();
    }

    public void SpinButtonPressed()
    {
        if (CrossPromoPopUp.instance != null)
            CrossPromoPopUp.instance.RemoveSmallIcon();

        //Do not allow to spin wheel if it's all characters are unlocked.
        if (PlayerController.instance.AllCharactersUnlocked())
        {
            // With every character unlocked a message is shown and this screen is hidden; hiding
            // it runs OnDisable, which also counts down a jackpot turn.
            UIPopup.DisplayTextSingleButton("There are no more characters to unlock.", "Okay");
            gameObject.SetActive(false);
            return;
        }


        // Three outcomes: a ready wheel with an ad available opens the wheel, a ready wheel
        // without an ad shows a network error, and a wheel that is not ready shows the hh:mm:ss
        // wait from timeTilNextSpin; in each case the button then gets the locked look.
        if (MonkeyUIController.instance.spinWheel.Ready && AdManager.IncentivizedAdAvaialable())
            MonkeyUIController.instance.spinWheel.gameObject.SetActive(true);
        else if (!AdManager.IncentivizedAdAvaialable() && MonkeyUIController.instance.spinWheel.Ready)
        {
            UIPopup.DisplayTextSingleButton("Network Error\nTry Again Later", "Okay");
        }
        else
            UIPopup.DisplayTextSingleButton("Spin 'N' Win unlocks again in " + timeTilNextSpin.Hours.ToString("00") + ":" + timeTilNextSpin.Minutes.ToString("00") + ":" + timeTilNextSpin.Seconds.ToString("00"), "Okay");




        spinWheelButton.GetComponent<Animator>().SetBool("IdleLocked", true);
    }

    /// <summary>
    /// Jackpot button callback. Displays UI.
    /// </summary>
    public void JackpotbuttonPress()
    {
        // Only a round with coins opens the panel, since the jackpot multiplies those coins; the
        // game-over texts are hidden behind it.
        if (PlayerController.instance.coinsCollectedThisRound > 0)
        {
            AudioController.Play("Jackpot_Enter");
            jackPotPanel.SetActive(true);
            for (int i = 0; i < gameOverText.Length; i++)
            {
                gameOverText[i].gameObject.SetActive(false);
            }
            CollectedCoins.text = PlayerController.instance.coinsCollectedThisRound.ToString();
        }

        else
        {
            UIPopup.DisplayTextSingleButton("Earn coins during a round to spin the Wheel!", "Okay");
            jackPotButton.GetComponent<Animator>().SetTrigger("IdleLocked");
        }

        CrossPromoPopUp.instance.RemoveSmallIcon();
        
    }

    /// <summary>
    /// User yes callback. Displays ad.
    /// </summary>
    public void Yes()
    {
        AdManager.ShowVideoAd(AdSuccess, AdFetchFail, UserCancelledAd);
    }

    /// <summary>
    /// Ad success callback. Checks item given and gives.
    /// </summary>
    void AdSuccess()
    {
        jackPotPanel.GetComponent<Animator>().Play("Spin");

        AudioController.Play("Jackpot_Spin");
        // One above turnsBetweenJackpot, so the decrement in OnDisable leaves a full cycle.
        turnsUntilJackpot = turnsBetweenJackpot + 1;
        createJackpotIllusion();

        //Analytic integration for custom advertised ads which show in game.
        AnalyticController.instance.WatchedAdType("Jackpot");
        
    }

    public void createJackpotIllusion()
    {
        // Example: 30 coins this round and a bonus of 3 show 90, and only the 60 above the round's
        // own 30 is added to CoinParam.
        int jackpotBonus = (Mathf.RoundToInt(Jackpot.JackPot()));
        int newVal = PlayerController.instance.coinsCollectedThisRound * jackpotBonus;
        addedCoinsResultText.text = newVal.ToString();
        GameController.instance.CoinParam += newVal - PlayerController.instance.coinsCollectedThisRound;
        MultiplierTextContainers[1].text = "X " + jackpotBonus;
        // Fills the two side slots with other multipliers from the table as decoys around the real
        // one in slot 1; this needs the rounded bonus to appear in jackpotMultiples along with at
        // least two other entries, and each removal keeps the picked entries distinct.
        var multis = new List<int>();
        for (int j = 0; j < Jackpot.instance.jackpotMultiples.Length; j++)
        {
            multis.Add(Mathf.RoundToInt(Jackpot.instance.jackpotMultiples[j].jackPotMultiplier));
        }
        int result = multis.FindIndex(x => x == jackpotBonus);
        multis.RemoveAt(result);
        int rand = UnityEngine.Random.Range(0, multis.Count);
        MultiplierTextContainers[0].text = "X " + multis[rand];
        multis.RemoveAt(rand);
        rand = UnityEngine.Random.Range(0, multis.Count);
        MultiplierTextContainers[2].text = "X " + multis[rand];
        jackPotButton.interactable = false;
        jackPotButton.GetComponent<Animator>().SetTrigger("IdleLocked");
        // The slider is filled here, then LerpSliders below runs it down to turnsUntilJackpot - 1,
        // which is turnsBetweenJackpot after AdSuccess.
        jackPotSlider.value = jackPotSlider.maxValue;
        if (GameController.instance.CoinParam >= unlockCost)
        {
            unlockCharButton.interactable = true;
            unlockCharButton.GetComponent<Animator>().SetTrigger("Idle");
        }
        // Stores, under the Interstitial key, a time interstitialTimer seconds after the current
        // unscaled game time.
        PlayerPrefs.SetInt("Interstitial", (int)Time.unscaledTime + GameController.instance.interstitialTimer);

        StartCoroutine(LerpSliders(1f));
    }

    public void UnlockRandomCharacter()
    {
        UnlockRandomCharacter(false);
    }

    public void UnlockRandomCharacter(bool free)
    {
        if (PlayerController.instance.AllCharactersUnlocked())
        {
            UIPopup.DisplayTextSingleButton("There are no more characters to unlock.", "Okay");
            return;
        }

        if (free || GameController.instance.CoinParam >= unlockCost)
        {
            // Reroll is offered only when more than one character remains and a rewarded ad is
            // available.
            if (PlayerController.instance.NumRemainingCharactersToUnlock() > 1 && AdManager.IncentivizedAdAvaialable())
                CharacterReroll.Inst.rerollButton.SetActive(true);
            else
                CharacterReroll.Inst.rerollButton.SetActive(false);
            AudioController.Play("Bonus");

            AudioController.Play("UI_Purchase");
            // The roll is 0 to 100 inclusive. With unlockChance {50, 80, 95, 101}, a roll of 85
            // passes 50 and 80 and picks RARE at index 2.
            int find = UnityEngine.Random.Range(0, 101);

            for (int i = 0; i < unlockChance.Length; i++)
            {
                // When tier i has not been reached, find is forced to 0 and i drops by two, so the
                // loop's i++ retests tier i - 1; that tier then matches whenever its chance is
                // above 0, so a locked RARE falls back to UNCOMMON.
                if (rarityUnlocks[i] > characterUnlocks)
                {
                    find = 0;
                    i = i - 2;
                }
                else if (find < unlockChance[i])
                {
                    switch ((RarityLevel)i)
                    {
                        case RarityLevel.COMMON:
                            PlayerController.instance.Unlock(RarityLevel.COMMON, true);
                            break;
                        case RarityLevel.UNCOMMON:
                            PlayerController.instance.Unlock(RarityLevel.UNCOMMON, true);
                            break;
                        case RarityLevel.RARE:
                            PlayerController.instance.Unlock(RarityLevel.RARE, true);
                            break;
                        case RarityLevel.EPIC:
                            PlayerController.instance.Unlock(RarityLevel.EPIC, true);
                            break;
                        default:
                            break;
                    }
                    break;
                }
            }

            // A free unlock skips both the cost check and the charge.
            if (!free)
                GameController.instance.CoinParam -= unlockCost;

            characterUnlocks++;
            PlayerPrefs.SetInt("TotalUnlocks", characterUnlocks);
            PlayerPrefs.Save();
            // The button is locked only once coins fall below the cost, so a player with enough
            // for another unlock can buy again straight away.
            if (GameController.instance.CoinParam < unlockCost)
            {
                unlockCharButton.interactable = false;
                unlockCharButton.GetComponent<Animator>().SetTrigger("IdleLocked");
                StartCoroutine(LerpSliders(1f));
            }
        }
        else
        {
            // Example: a cost of 1000 with 700 coins shows 300 more needed.
            valRemaining = unlockCost - GameController.instance.CoinParam;
            UIPopup.DisplayTextSingleButton("You need " + valRemaining.ToString() + " More coins to unlock a new character", "Okay");
        }

        CrossPromoPopUp.instance.RemoveSmallIcon();
    }

    /// <summary>
    /// Picks a random remaining character of the given rarity, removes it from that rarity's list
    /// and shows it in the reward spawner. An empty tier falls back: COMMON goes to UNCOMMON;
    /// UNCOMMON goes to COMMON if any remain, else RARE; RARE goes to UNCOMMON while UNCOMMON or
    /// COMMON remain, else EPIC; EPIC goes to RARE.
    /// </summary>
    void Unlock(RarityLevel level)
    {
        string s = string.Empty;
        int id = 0;

        //if the level is common
        if (level == RarityLevel.COMMON)
        {
            //If there are no common unlocks then go next level
            if (PlayerController.instance.commons.Count == 0)
            {
                Unlock(RarityLevel.UNCOMMON);
                return;
            }
            //Else, select a random common unlock and unlock that character
            int val = UnityEngine.Random.Range(0, PlayerController.instance.commons.Count);
            id = PlayerController.instance.commons[val];
            SkinManager.UnlockChar(PlayerController.instance.skinInfo[id].name);
            PlayerController.instance.commons.RemoveAt(val);
        }

        if (level == RarityLevel.UNCOMMON)
        {
            if (PlayerController.instance.uncommons.Count == 0)
            {
                if (PlayerController.instance.commons.Count != 0)
                {
                    Unlock(RarityLevel.COMMON);
                    return;
                }
                else
                {
                    Unlock(RarityLevel.RARE);
                    return;
                }
            }
            int val = UnityEngine.Random.Range(0, PlayerController.instance.uncommons.Count);
            id = PlayerController.instance.uncommons[val];
            SkinManager.UnlockChar(PlayerController.instance.skinInfo[id].name);
            PlayerController.instance.uncommons.RemoveAt(val);
        }

        if (level == RarityLevel.RARE)
        {
            if (PlayerController.instance.rares.Count == 0)
            {
                if (PlayerController.instance.uncommons.Count != 0 || PlayerController.instance.commons.Count != 0)
                {
                    Unlock(RarityLevel.UNCOMMON);
                    return;
                }
                else
                {
                    Unlock(RarityLevel.EPIC);
                    return;
                }
            }
            int val = UnityEngine.Random.Range(0, PlayerController.instance.rares.Count);
            id = PlayerController.instance.rares[val];
            SkinManager.UnlockChar(PlayerController.instance.skinInfo[id].name);
            PlayerController.instance.rares.RemoveAt(val);
        }

        if (level == RarityLevel.EPIC)
        {
            if (PlayerController.instance.epics.Count == 0)
            {
                Unlock(RarityLevel.RARE);
                return;
            }
            int val = UnityEngine.Random.Range(0, PlayerController.instance.epics.Count);
            id = PlayerController.instance.epics[val];
            SkinManager.UnlockChar(PlayerController.instance.skinInfo[id].name);
            PlayerController.instance.epics.RemoveAt(val);
        }
        RewardMeshSpawner.instance.SetObjectsToSpawn(PlayerController.instance.skinInfo[id].player1Model, PlayerController.instance.skinInfo[id].player2Model, SkinManager.unlockedCharacters[SkinManager.unlockedCharacters.Count - 1]);

        s = SkinManager.unlockedCharacters[SkinManager.unlockedCharacters.Count - 1];
        RewardMeshSpawner.instance.transform.parent.gameObject.SetActive(true);
        // Listeners are cleared first, so the equip button applies only the latest unlocked id.
        RewardMeshSpawner.instance.equipNowButton.onClick.RemoveAllListeners();
        RewardMeshSpawner.instance.equipNowButton.onClick.AddListener(()=> { ChangeSkinAndPlay(id); });

        SkinManager.SavePurchases();
    }

    void ChangeSkinAndPlay(int id)
    {
        PlayerController.instance.SetSkin(id);
        GameController.instance.Die();
    }

    /// <summary>
    /// Ad fetch fail callback. Removes UI if ad fetch fails
    /// </summary>
    void AdFetchFail()
    {
        UIPopup.Close();
    }

    /// <summary>
    /// User didn't watch whole ad. Doesn't give reward.
    /// </summary>
    void UserCancelledAd()
    {
        // A value of 11 becomes 10 after the decrement and clamp in OnDisable, which restarts the
        // wait with the default turnsBetweenJackpot of 10.
        turnsUntilJackpot = 11;
        UIPopup.DisplayTextSingleButton("No reward given because ad was skipped", "Okay");
    }

    private void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (jackPotPanel.activeInHierarchy == true)
            {
                jackPotPanel.SetActive(false);
                UIHandler.ESCConsumed = true;
            }
        }

        // Refreshed every frame; this label shows only minutes and seconds, while the message in
        // SpinButtonPressed includes hours.
        timeTilNextSpin = MonkeyUIController.instance.spinWheel.TimeTilNextSpin;
        if (timeTilNextSpin.TotalSeconds > 0)
        {
            txtWheelSpinTimer.text = timeTilNextSpin.Minutes.ToString("00") + ":" + timeTilNextSpin.Seconds.ToString("00");
        }
        else
        {
            txtWheelSpinTimer.text = string.Empty;
        }

    }
    //Unused
    public void UpdateEXPSlider(float startEXP, float newEXP, float speed)
    {

    }


    /// <summary>
    /// Toggles the freecoins visuals
    /// </summary>
    public void ShowFreeCoins(bool _show)
    {
        if (freeCoinShareContents != null)
        {
            freeCoinShareContents.SetActive(_show);
        }

        // The share button looks locked whenever free coins are hidden.
        shareButton.GetComponent<Animator>().SetBool("IdleLocked", !_show);
    }

    public void GiveShareReward()
    {
        //Ensure that cooldown period is up
        if (enabledTime > Convert.ToDateTime(PlayerPrefs.GetString("FreecoinTime")))
        {
            // Pays only if the cooldown had ended before this screen opened; the next share is
            // allowed one hour from now.
            GameController.instance.CoinParam += RemoteSync.ShareIncentivizedAmount;
            ShowFreeCoins(false);
            PlayerPrefs.SetString("FreecoinTime", DateTime.Now.AddHours(1).ToString());
        }
    }

    /// <summary>
    /// Screen position used for the cross-promo icon in OnEnable.
    /// </summary>
    public static Vector2 crossPromoIconPosition = new Vector2(460, 440);
}
