/*
 * Button hook that buys its product through IAPManager.
 */
using UnityEngine;

public class IAPPurchaseButton : MonoBehaviour
{
    [SerializeField] protected string productID;

    public virtual void PurchaseIAP()
    {
        IAPManager.Purchase(productID);
    }
}
