using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Small helpers: curve length, delayed calls, averages and random picks from arrays.
/// </summary>
public static class EdUtils
{
    /// <summary>
    /// The time of the curve's last key; 0 for a curve without keys.
    /// </summary>
    public static float Duration(AnimationCurve curve)
    {
        if (curve.length == 0)
        {
            return 0f;
        }
        return curve.keys[curve.length - 1].time;
    }

    /// <summary>
    /// For StartCoroutine: waits the seconds (scaled time), then calls back.
    /// </summary>
    public static IEnumerator Delay(float seconds, Action callback)
    {
        yield return new WaitForSeconds(seconds);
        if (callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// The mean of the vectors; zero for an empty list.
    /// </summary>
    public static Vector3 Average(List<Vector3> vectors)
    {
        if (vectors.Count == 0)
        {
            return Vector3.zero;
        }

        Vector3 sum = Vector3.zero;
        for (int i = 0; i < vectors.Count; i++)
        {
            sum += vectors[i];
        }
        return sum / vectors.Count;
    }

    /// <summary>
    /// An element picked with equal chances.
    /// </summary>
    public static T GetRandom<T>(this T[] array)
    {
        return array[UnityEngine.Random.Range(0, array.Length)];
    }

    /// <summary>
    /// An element picked with chances in proportion to PercentageChance.
    /// </summary>
    public static T GetWeightedRandomItem<T>(this T[] items) where T : IProbabilityItem
    {
        float total = 0f;
        for (int i = 0; i < items.Length; i++)
        {
            total += items[i].PercentageChance;
        }

        float roll = UnityEngine.Random.Range(0f, total);
        for (int i = 0; i < items.Length; i++)
        {
            roll -= items[i].PercentageChance;
            if (roll < 0f)
            {
                return items[i];
            }
        }

        // Reached only when the roll lands exactly on the total.
        return items[items.Length - 1];
    }
}
