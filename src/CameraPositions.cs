/*
 * Named camera placements for the tank, the eggs, the shop, feeding and the menus.
 */
using UnityEngine;

public enum CameraPositions
{
    Fishtank,
    Eggs,
    EggA,
    EggB,
    Shop,
    Feed,
    MainMenu,
    Settings,
    EggSolo,
} 
