/*
 * Two-value state that marks a character as locked or unlocked.
 */
using UnityEngine;

public enum CharacterLockState
{
    Locked,
    Unlocked
}
