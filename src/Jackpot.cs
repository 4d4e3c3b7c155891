using UnityEngine;

/// <summary>
/// The jackpot reel's multipliers. JackPot picks one by weight; EndOfRound shows two other entries
/// beside it, so the reel needs at least three.
/// </summary>
public class Jackpot : MonoBehaviour
{
    public static Jackpot instance;

    public JackpotMultiple[] jackpotMultiples =
    {
        new JackpotMultiple { jackPotMultiplier = 2f, weight = 50f },
        new JackpotMultiple { jackPotMultiplier = 3f, weight = 30f },
        new JackpotMultiple { jackPotMultiplier = 5f, weight = 15f },
        new JackpotMultiple { jackPotMultiplier = 10f, weight = 5f }
    };

    void Awake()
    {
        instance = this;
    }

    /// <summary>
    /// One of the multipliers, picked with chances in proportion to the weights.
    /// </summary>
    public static float JackPot()
    {
        return instance.jackpotMultiples.GetWeightedRandomItem().jackPotMultiplier;
    }

    [System.Serializable]
    public class JackpotMultiple : IProbabilityItem
    {
        public float jackPotMultiplier;
        public float weight;

        public float PercentageChance
        {
            get { return weight; }
        }
    }
}
