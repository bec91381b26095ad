/*
 * Top-level game states: Menu, Game, Pause, EOR and an FTUE panel state.
 */
using UnityEngine;

public enum GameStates
{
    Menu,
    Game,
    Pause,
    EOR,
    FTUEPanel
}
