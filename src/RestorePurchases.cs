/*
 * Button hook that asks IAPManager to restore earlier transactions.
 */
using UnityEngine;

public class RestorePurchases : MonoBehaviour
{
    public void Restore()
    {
        IAPManager.RestoreTransactions();
    }
}
