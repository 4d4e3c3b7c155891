/*
 * Places coins from the pool along the inherited Bezier curve each time the object is enabled, and
 * returns them when it is disabled. While the game isn't playing, OnDrawGizmos marks the same
 * positions with cubes.
 */
using UnityEngine;

public class CoinSpline : BezierCurve
{

    public int coinsToSpawnOnSpline;
    GameObject[] myCoins;

    // Use this for initialization
    void Start()
    {
        base.Start();
    }

    private void OnEnable()
    {
        // Coins sit at evenly spaced curve parameters i/(n-1), so 5 coins land at 0, 0.25, 0.5,
        // 0.75 and 1. Each coin is parented to the spline so that OnDisable can tell which ones
        // are still its own.
        myCoins = new GameObject[coinsToSpawnOnSpline];

        Gizmos.color = Color.yellow;
        Vector3 point = GetPointOnCurve(0f);
        myCoins[0] = PoolManager.GetGameObject(GameController.instance.PlatformCoin, point, null);
        myCoins[0].transform.SetParent(transform);
        point = GetPointOnCurve(1f);
        myCoins[coinsToSpawnOnSpline - 1] = PoolManager.GetGameObject(GameController.instance.PlatformCoin, point, null);
        myCoins[coinsToSpawnOnSpline - 1].transform.SetParent(transform);
        for (int i = 1; i < coinsToSpawnOnSpline - 1; i++)
        {
            float f = i / (float)(coinsToSpawnOnSpline - 1);
            point = GetPointOnCurve(f);
            myCoins[i] = PoolManager.GetGameObject(GameController.instance.PlatformCoin, point, null);
            myCoins[i].transform.SetParent(transform);
        }
    }

    private void OnDisable()
    {
        // Coins still under the arc go back to the pool; the next showing takes its own again.
        for (int i = 0; i < myCoins.Length; i++)
        {
            if (myCoins[i] != null && myCoins[i].transform.parent == transform)
            {
                PoolManager.Recycle(myCoins[i]);
            }
        }
    }

    private void OnValidate()
    {
        // Keeping at least two coins makes the first and last slots distinct and keeps the divisor
        // n-1 above zero.
        coinsToSpawnOnSpline = Mathf.Max(coinsToSpawnOnSpline, 2);
        base.OnValidate();
    }

    private void OnDrawGizmos()
    {
        if (!Application.isPlaying)
        {
            Gizmos.color = Color.yellow;
            Vector3 point = GetPointOnCurve(0f);
            Gizmos.DrawCube(point, Vector3.one * 3f);
            point = GetPointOnCurve(1f);
            Gizmos.DrawCube(point, Vector3.one * 3f);
            // Uses the same spacing as OnEnable, so the preview matches the coins placed at
            // runtime.
            for (int i = 1; i < coinsToSpawnOnSpline - 1; i++)
            {
                float f = i / (float)(coinsToSpawnOnSpline - 1);
                point = GetPointOnCurve(f);
                Gizmos.DrawCube(point, Vector3.one * 3f);
            }


        }

        base.OnDrawGizmos();
    }
}
