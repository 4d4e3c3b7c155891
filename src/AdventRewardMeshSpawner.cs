using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The reward reveal of a challenge mode, one per challenge type, reached through instances.
/// Its Awake replaces RewardMeshSpawner's private one: it builds the same mesh holder but leaves
/// RewardMeshSpawner.instance to the end-of-round reveal.
/// </summary>
public class AdventRewardMeshSpawner : RewardMeshSpawner
{
    public static Dictionary<challengeTypes, AdventRewardMeshSpawner> instances = new Dictionary<challengeTypes, AdventRewardMeshSpawner>();

    public challengeTypes challengeType = challengeTypes.FloorIsLava;

    private void Awake()
    {
        instances[challengeType] = this;

        Locator = transform;
        parentObject = new GameObject();
        parentObject.transform.SetParent(Locator, false);
        parentObject.transform.localPosition = Vector3.zero;
    }
}
