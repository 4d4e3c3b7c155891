/*
 * Scales each listed particle system's constant over-time emission rate with this object's x
 * position, recomputing once every updateDelay seconds from the rate each system had at Start.
 */
using UnityEngine;

public class EmissionByPosition : MonoBehaviour
{
    public float distanceToEmissionRatio;
    public ParticleSystem[] particleEffects;

    private float[] defaultEmission;

    private float startPos;

    // Use this for initialization
    private void Start()
    {
        defaultEmission = new float[particleEffects.Length];
        for (int i = 0; i < particleEffects.Length; i++)
        {
            if (particleEffects[i] != null)
                defaultEmission[i] = particleEffects[i].emission.rateOverTime.constant;
        }
    }

    private float timer;
    public float updateDelay;

    // Update is called once per frame
    private void Update()
    {
        timer += Time.deltaTime;

        if (timer > updateDelay)
        {
            timer = 0;
            for (int i = 0; i < particleEffects.Length; i++)
            {
                if (particleEffects[i] != null)
                {
                    var em = particleEffects[i].emission;
                    var rate = em.rateOverTime;
                    // Example: baseline 10, x of 5, startPos 0 and ratio 2 give 10 + 5 * 2 = 20
                    // per second; a negative x lowers the rate.
                    rate.constant = defaultEmission[i] + (transform.position.x + startPos) * distanceToEmissionRatio;
                    // The emission module and its curve are structs, so the edited curve must be
                    // assigned back for the change to take effect.
                    em.rateOverTime = rate;
                }
            }
        }
    }
}
