// Stands for Unity IAP (namespace UnityEngine.Purchasing, only named by usings in src) and the store billing service
// behind it. No payment can be made here: every purchase and restore answers unpaid unless Paid is set (by tests only);
// Restore reports again the products bought while paid.
using System;
using System.Collections.Generic;

namespace UnityEngine.Purchasing { internal static class Placeholder { } }

public static class Billing
{
    public static bool Paid;
    public static readonly HashSet<string> Owned = new HashSet<string>();

    public static void Purchase(string productId, Action<string, bool> onResult)
    {
        if (Paid) Owned.Add(productId);
        onResult?.Invoke(productId, Paid);
    }
    public static void Restore(Action<string, bool> onResult)
    {
        if (!Paid) return;
        foreach (string productId in Owned) onResult?.Invoke(productId, true);
    }
}
