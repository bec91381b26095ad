/*
 * Achievement identifiers, with None first so that the default value means no achievement.
 */
using UnityEngine;

// index must correspond with in game index for Google Play Games  for easy conversion
public enum Achievement
{
    None,
    HatchEgg,
    EatingFish,
    Score100,
    Evolve,
    UpgradeTank,
    FeedFish,
}
