/*
 * Flags with one bit per spawn level from ZERO to SEVENTEEN, so a value can select any set of
 * levels. ZERO is 1, SEVENTEEN is 131072, and a value of 0 selects none.
 */
using System;
using UnityEngine;

[System.Flags]
public enum SpawnLevels
{
    ZERO = 1 << 0,
    ONE = 1 << 1,
    TWO = 1 << 2,
    THREE = 1 << 3,
    FOUR = 1 << 4,
    FIVE = 1 << 5,
    SIX = 1 << 6,
    SEVEN = 1 << 7,
    EIGHT = 1 << 8,
    NINE = 1 << 9,
    TEN = 1 << 10,
    ELEVEN = 1 << 11,
    TWLEVE = 1 << 12,
    THIRTEEN = 1 << 13,
    FOURTEEN = 1 << 14,
    FIFTEEN = 1 << 15,
    SIXTEEN = 1 << 16,
    SEVENTEEN = 1 << 17,
}
