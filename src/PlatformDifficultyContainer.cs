/*
 * Describes one difficulty level of kits with a lazily created default kit, and the integer grid
 * coordinate used for kit locations.
 */
using System;
using UnityEngine;

[Serializable]
public class PlatformDifficultyContainer
{
    public int spawnLevel;
    [NonSerialized]
    public bool isSpawned;
    public Kit[] levelKits;
    public Kit defaultKit;
    private Kit defaultKitInstance;

    public Kit GetDefaultKit() {
        // Creates the default kit on first request and returns that same instance afterwards.
        if (defaultKitInstance == null) {
            defaultKitInstance = UnityEngine.Object.Instantiate(defaultKit);
        }

        return defaultKitInstance;
    } 
}
public struct Vec2Int
{
    public int x;
    public int y;

    public Vec2Int(int a_x, int a_y)
    {
        x = a_x;
        y = a_y;
    }

    public static Vec2Int operator -(Vec2Int lhs, Vec2Int rhs)
    {
        return new Vec2Int(lhs.x - rhs.x, lhs.y - rhs.y);
    }

    /// <summary>
    /// Multiplies per component, so (2,-1) times (20,10) gives (40,-10).
    /// </summary>
    public static Vector2 operator *(Vec2Int lhs, Vector2 rhs)
    {
        return new Vector2(lhs.x * rhs.x, lhs.y * rhs.y);
    }
}
