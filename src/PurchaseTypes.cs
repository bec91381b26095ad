/*
 * Flag bits for purchase kinds, so one value can combine several; for example, IAP | ADS = 3.
 */
using UnityEngine;
using UnityEngine.Purchasing;

[System.Flags]
public enum PurchaseTypes
{
    IAP = 1 << 0,
    ADS = 1 << 1,
    CHALLENGE = 1 << 2,
    ANY = ~0
}
