/*
 * Serializable pair of a food amount and its coin price for a shop button.
 */
using UnityEngine;

[System.Serializable]
public struct FishFoodButtons
{
    public int fishFood;
    public int coinCost;
}
