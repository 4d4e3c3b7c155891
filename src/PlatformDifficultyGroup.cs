/*
 * Serializable data for the Inspector. It sets which jungle platforms spawn between two scores,
 * and which transition areas may join them.
 */
using UnityEngine;

[System.Serializable]
public class TransitionArea
{
    [Header("Percentage / 100")]
    public int transitionChance;
    public GameObject toTransitionArea;
    public GameObject fromTransitionArea;
    public GameObject[] transitionPlatforms;
    public float transitionDistance;
}

[System.Serializable]
public class PlatformDifficultyContainer
{
    public float startSpawningScore;
    public float stopSpawningScore;
    /// <summary>
    /// Not serialized, so this flag is not saved with the asset and starts false.
    /// </summary>
    [System.NonSerialized]
    public bool isSpawned;
    public GameObject[] junglePlatforms;
    public TransitionArea[] transitions;
}
