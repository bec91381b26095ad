/*
 * States for a charging enemy, including wandering, following the player and charge phases.
 */
using UnityEngine;

public enum ChargingEnemyStates
{
    Wandering,
    FollowPlayer,
    ChargeDelay,
    ChargeSpeedIncrease,
    ChargeSpeedDecrease,
}
