/*
 * Cross-promo kinds; Count equals the number of members before it, which is three.
 */
using UnityEngine;

public enum CrossPromoType
{
    None,
    Monkey,
    Ice,
    Count
}
