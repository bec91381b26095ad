/*
 * Keeps a static list of every registered Entity and, each frame in the Game state, calls
 * EntityUpdate with the frame's delta time on those that are active and enabled.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityManager : MonoBehaviour {
    public static List<Entity> allEnts = new List<Entity>();
    /// <summary>
    /// Kept equal to the number of AddEntity calls minus RemoveEntity calls, and used as the loop
    /// bound instead of allEnts.Count.
    /// </summary>
    static int count = 0;

    public static void AddEntity( Entity ent )
    {
        allEnts.Add(ent);
        count++;
    }

    public static void RemoveEntity( Entity ent )
    {
        allEnts.Remove(ent);
        count--;
    }

    void Update()
    {
        if (GameController.currentState == GameStates.Game)
        {
            for (int i = 0; i < count; i++)
            {
                if (allEnts[i].isActiveAndEnabled)
                {
                    allEnts[i].EntityUpdate(Time.deltaTime);
                }
            }
        }
    }

    public static void ResetAllEntities()
    {
        for (int i = 0; i < count; i++)
        {
            // Destroyed Unity objects compare equal to null, so such entries are skipped.
            if (allEnts[i] != null)
            {
                allEnts[i].Restart();
            }
        }
    }
}
