/*
 * Sets a UI Image's fillAmount directly, or animates it over time with one coroutine running at a
 * time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CustomSlider : MonoBehaviour
{

    [SerializeField] Image fill;

    float lerpTimer = 0f;

    public void SetFillAmount(float val)
    {
        fill.fillAmount = val;
    }

    public void LerpSliderInTime(float startVal, float endVal, float time)
    {
        // Earlier lerps share lerpTimer, so they are stopped first.
        StopAllCoroutines();
        StartCoroutine(LerpFillInTime(startVal, endVal, time));
    }

    public void LerpSliderBySpeed(float startVal, float endVal, float speed)
    {
        StopAllCoroutines();
        StartCoroutine(LerpFillBySpeed(startVal, endVal, speed));
    }

    /// <summary>
    /// Moves linearly over time seconds: from 0.2 to 0.8 over 2 s it reads 0.5 after 1 s. The last
    /// step snaps to endVal, and a time of 0 or less sets it at once.
    /// </summary>
    IEnumerator LerpFillInTime(float startVal, float endVal, float time)
    {
        lerpTimer = 0f;
        while (lerpTimer < time)
        {
            float t = lerpTimer / time;
            fill.fillAmount = startVal + (endVal - startVal) * t;
            lerpTimer += Time.deltaTime;
            yield return null;
        }
        fill.fillAmount = endVal;
    }

    /// <summary>
    /// Rises by speed units per second and clamps at endVal, so 0 to 1 at speed 0.5 takes 2 s. If
    /// endVal isn't above startVal, the fill is never written.
    /// </summary>
    IEnumerator LerpFillBySpeed(float startVal, float endVal, float speed)
    {
        lerpTimer = startVal;
        while (lerpTimer < endVal)
        {
            lerpTimer += Time.deltaTime * speed;
            if (lerpTimer > endVal)
            {
                lerpTimer = endVal;
            }
            fill.fillAmount = lerpTimer;
            yield return null;
        }
    }
}
