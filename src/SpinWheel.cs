/*
 * Runs a prize wheel unlocked by a rewarded video. Spin shows the ad. On success, SpinConfirm
 * records the time and spin count, chooses a prize and a rotation, and triggers the Spin
 * animation. PlayEffect then reveals the result, and after collectDelay, Collect hides the wheel
 * and grants the prize. LastSpin and NumSpins live in PlayerPrefs, and Ready compares LastSpin
 * plus RemoteSync.SpinInterval minutes with the clock.
 */
using UnityEngine;
using System;

public class SpinWheel : MonoBehaviour
{

    private PrizeSpec prize;

    public Animator animator;
    public Transform transformToRotate;
    public PrizeSpec[] prizes;

    public int coinsToAward = 50;
    public float collectDelay = 1;

    public GameObject rewardPanel;

    public static SpinWheel Inst { get; private set; }

    public static DateTime LastSpin
    {
        get
        {
            // Stored as DateTime.ToBinary text. The default "0" decodes to the earliest DateTime,
            // so Ready is true before any spin.
            return DateTime.FromBinary(Convert.ToInt64(PlayerPrefs.GetString("LastSpin", "0")));
        }
        set
        {
            PlayerPrefs.SetString("LastSpin", value.ToBinary().ToString());
        }
    }

    void Awake()
    {
        Inst = this;
    }

    void OnEnable()
    {
        animator.Play("On", 0, 0);
        AudioController.Play("SFX_Spinwheel_Appear");
        // Each opening hides the previous result and stops the previous prize's particles.
        transformToRotate.gameObject.SetActive(false);

        if (prize != null) prize.pfx.Stop();

        CharacterReroll.Inst.rerollButton.SetActive(false);
    }

    public bool Ready
    {
        get
        {
            return LastSpin.AddMinutes(RemoteSync.SpinInterval) <= DateTime.Now;
        }
    }

    public TimeSpan TimeTilNextSpin
    {
        get
        {
            // Negative once the wheel is ready.
            return LastSpin.AddMinutes(RemoteSync.SpinInterval) - DateTime.Now;
        }
    }

    private int NumSpins
    {
        get
        {
            return PlayerPrefs.GetInt("NumSpins", 0);
        }
        set
        {
            PlayerPrefs.SetInt("NumSpins", value);
        }
    }

    public void Spin()
    {
        if (AdManager.IncentivizedAdAvaialable())
            AdManager.ShowVideoAd(SpinConfirm, SpinError, UserCancelled);
        else
            SpinError();
    }

    public void SpinError()
    {
        UIPopup.DisplayTextSingleButton("Network Error: \nContent not available", "Okay", null);
    }

    public void UserCancelled()
    {
        UIPopup.DisplayTextSingleButton("No reward given because ad was skipped", "Okay", null);
    }

    public void SpinConfirm()
    {
        string eventName = "rewarded_ad";
        var param = new System.Collections.Generic.Dictionary<string, object>();
        param.Add("type", "spinwheel");
        UnityEngine.Analytics.Analytics.CustomEvent(eventName, param);

        LastSpin = DateTime.Now;
        NumSpins++;

        // Spin 1 always looks for an Epic prize, spins 2 and 3 look for a Rare one, and later
        // spins draw by pctChance; each loop keeps the last matching entry.
        switch (NumSpins)
        {
            case 1:
                for (int i = 0; i < prizes.Length; i++) if (prizes[i].type == PrizeType.Epic) prize = prizes[i];
                break;
            case 2:
            case 3:
                for (int i = 0; i < prizes.Length; i++) if (prizes[i].type == PrizeType.Rare) prize = prizes[i];
                break;
            default:
                prize = prizes.GetWeightedRandomItem();
                break;
        }

        // Each wheel position is 45 degrees, so position 3 gives -135.
        float rot = prize.wheelPositions.GetRandom() * -45;
        transformToRotate.localRotation = Quaternion.Euler(0, 0, rot);

        animator.SetTrigger("Spin");
        AudioController.Play("SFX_Spinwheel_Activate");
    }

    public void PlayEffect()
    {
        transformToRotate.gameObject.SetActive(true);
        prize.pfx.Play();
        StartCoroutine(EdUtils.Delay(collectDelay, Collect));
    }

    public void Collect()
    {
        // Deactivating here means the next activation runs OnEnable again.
        gameObject.SetActive(false);

        switch (prize.type)
        {

            case PrizeType.Coins:
                // Coins are added to CoinParam and taken off coinsCollectedThisRound by the same
                // amount.
                GameController.instance.CoinParam += coinsToAward;
                PlayerController.instance.coinsCollectedThisRound -= coinsToAward;
                break;
            case PrizeType.Common:
                PlayerController.instance.Unlock(RarityLevel.COMMON);
                break;
            case PrizeType.Rare:
                PlayerController.instance.Unlock(RarityLevel.RARE);
                break;
            case PrizeType.Epic:
                PlayerController.instance.Unlock(RarityLevel.EPIC);
                break;
        }

        MonkeyUIController.instance.caltarenAnimSkip.SkipBitboxAnim();
        StartRoundUIController.DisableSpinButton();
    }

    public enum PrizeType
    {
        Coins,
        Common,
        Rare,
        Epic
    }

    [System.Serializable]
    public class PrizeSpec : IProbabilityItem
    {
        public PrizeType type;
        public float pctChance; //of 1, ie 0.75=75%
        public int[] wheelPositions;
        public ParticleSystem pfx;

        public float PercentageChance
        {
            get { return pctChance; }
        }
    }
}
