/*
 * Tests the object pools and weighted random picks on their own, with no scene loaded. Each pool
 * test makes a fresh prefab, takes copies from the pool and recycles them. It then checks which
 * copy comes back next, including after a pooled copy has been destroyed and a frame has run so
 * the destroy takes effect.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The pools and weighted picks the ground, coins, emojis, jackpot and spin wheel rest on.</summary>
public class PoolTests
{
    /// <summary>
    /// Resets the engine before making the object, so each test starts without objects left over
    /// from earlier tests.
    /// </summary>
    static GameObject NewPrefab(string name)
    {
        Engine.Reset();
        return Engine.Prefab(new GameObject(name));
    }

    [Fact]
    public void RecycleStackHandsBackRecycledCopiesBeforeMakingNew()
    {
        GameObject prefab = NewPrefab("Bubble");
        RecycleStack stack = new RecycleStack();
        GameObject a = stack.RetrieveOrCreate(prefab);
        Assert.True(a.activeSelf);
        stack.Recycle(a);
        // The second Recycle of the same copy must not add it twice: the next retrieve returns a,
        // and the one after has to make a new copy.
        stack.Recycle(a);
        Assert.False(a.activeSelf);
        Assert.Same(a, stack.RetrieveOrCreate(prefab));
        Assert.NotSame(a, stack.RetrieveOrCreate(prefab));

        stack.Recycle(a);
        // The copy is destroyed while it sits in the stack. After a frame it is gone, so the stack
        // must skip it and create a fresh one.
        Object.Destroy(a);
        Engine.Frame(0.02f);
        GameObject b = stack.RetrieveOrCreate(prefab);
        Assert.True(b != null && b != a);
    }

    [Fact]
    public void RecycleListPlacesFreePiecesAndGrowsWhenNoneIsFree()
    {
        GameObject prefab = NewPrefab("Kit");
        RecycleList pool = new RecycleList();
        bool expanded;
        // The pool starts empty, so this first call must create the piece and report expanded. The
        // Vector2 (3, 0) becomes position (3, 0, 0).
        GameObject first = pool.RetrieveOrCreateRandom(prefab, new Vector2(3f, 0f), out expanded);
        Assert.True(expanded);
        Assert.Equal("Kit", first.name);
        Assert.Equal(new Vector3(3f, 0f, 0f), first.transform.position);

        pool.Recycle(first);
        Assert.False(first.activeSelf);
        Assert.Equal(1, pool.Count());
        GameObject again = pool.RetrieveOrCreateRandom(prefab, new Vector2(15f, 0f), out expanded);
        Assert.False(expanded);
        Assert.Same(first, again);
        Assert.True(again.activeSelf);
        Assert.Empty(pool.inactiveObjects);

        pool.Recycle(again);
        // Once the destroy has run, the dead piece must no longer count towards the pool.
        Object.Destroy(again);
        Engine.Frame(0.02f);
        Assert.Equal(0, pool.Count());
        pool.RetrieveOrCreateRandom(prefab, Vector2.zero, out expanded);
        Assert.True(expanded);

        // pool[0] is the piece just created, so removing it brings the count back to zero.
        pool.RemoveFromPool(pool[0]);
        Assert.Equal(0, pool.Count());
    }

    [Fact]
    public void PoolManagerKeepsOnePoolPerPrefab()
    {
        GameObject coin = NewPrefab("Coin");
        GameObject pfx = Engine.Prefab(new GameObject("Splash"));
        Transform parent = new GameObject("Parent").transform;

        GameObject c1 = PoolManager.GetGameObject(coin, new Vector3(2f, 1f, 0f), parent);
        Assert.Same(parent, c1.transform.parent);
        Assert.Equal(new Vector3(2f, 1f, 0f), c1.transform.position);
        PoolManager.Recycle(c1);
        Assert.False(c1.activeSelf);

        // Splash has a pool of its own, so asking for it must not hand out the recycled coin.
        Assert.NotSame(c1, PoolManager.GetGameObject(pfx));
        Assert.Same(c1, PoolManager.GetGameObject(coin));
        // Asking for the coin without a parent also clears the parent it had before.
        Assert.Null(c1.transform.parent);

        PoolManager.Recycle(c1);
        // ForceCreate makes a new copy even though c1 is free, and leaves c1 in the pool for the
        // next call.
        Assert.NotSame(c1, PoolManager.ForceCreate(coin, parent));
        Assert.Same(c1, PoolManager.GetGameObject(coin, parent, false));
    }

    [Fact]
    public void WeightedPicksFollowTheWeights()
    {
        Random.InitState(7);
        Jackpot.JackpotMultiple[] reel =
        {
            new Jackpot.JackpotMultiple { jackPotMultiplier = 2f, weight = 75f },
            new Jackpot.JackpotMultiple { jackPotMultiplier = 5f, weight = 25f },
            new Jackpot.JackpotMultiple { jackPotMultiplier = 9f, weight = 0f }
        };
        int[] counts = new int[3];
        // Weights 75, 25 and 0 out of 100 mean that 4000 draws should give about 3000 of the
        // first; the range allows 200 either way.
        for (int i = 0; i < 4000; i++) counts[System.Array.IndexOf(reel, reel.GetWeightedRandomItem())]++;
        Assert.InRange(counts[0], 2800, 3200);
        Assert.Equal(0, counts[2]);

        // Taking out the only weighted item shares the whole among the rest.
        ProbabilitySet<int> set = new ProbabilitySet<int>(1);
        set.Add(2);
        set.RemoveAt(0);
        Assert.Equal(new[] { 100f }, set.weightings);

        int[] positions = { 3, 7 };
        // Fifty picks from two values; the chance that either value never comes up is 2 × 0.5^50.
        Assert.True(Enumerable.Range(0, 50).Select(i => positions.GetRandom()).Distinct().Count() == 2);
    }
}
