// Stand-in for the app store billing behind the game's purchases. Nothing is paid here, so every
// purchase is refused and no price is known; only a test's own ApproveNextPurchaseForTest call
// lets one purchase of one product through.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class IAPManager
{
    /// <summary>Product ids bought (approved by a test), in order.</summary>
    public static readonly List<string> BoughtProducts = new List<string>();

    /// <summary>Product ids whose purchase was refused, in order.</summary>
    public static readonly List<string> RefusedProducts = new List<string>();

    // Products a test approved; each lets through exactly one purchase of that id.
    private static readonly HashSet<string> approvedForTest = new HashSet<string>();

    public static void BuyProduct(string productId, Action<string> onSuccess, Action<string> onFailure)
    {
        if (approvedForTest.Remove(productId))
        {
            BoughtProducts.Add(productId);
            Debug.Log("[Store] purchase of " + productId + " approved by test");
            if (onSuccess != null) onSuccess(productId);
            return;
        }

        RefusedProducts.Add(productId);
        Debug.Log("[Store] purchase of " + productId + " refused: not paid");
        if (onFailure != null) onFailure(productId);
    }

    /// <summary>The store's price text; there is no store to ask, so there is no price.</summary>
    public static string GetCostText(string productId)
    {
        return string.Empty;
    }

    /// <summary>
    /// Test-only: the next BuyProduct of this product succeeds, once. Nothing in the game calls it.
    /// </summary>
    public static void ApproveNextPurchaseForTest(string productId)
    {
        approvedForTest.Add(productId);
    }

}
