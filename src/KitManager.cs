/*
 * Keeps a sparse grid of kits around the player, keyed by column then row, and fills the
 * three-by-three block around whichever cell the player enters. Awake instantiates one copy of
 * every level kit prefab into a per-level pool; SpawnKit takes a random kit for the level derived
 * from the player's level, or that level's shared default kit for the starting cell, and
 * initialises it. Kits call PlayerEnteredRegion when the player walks onto them, which switches
 * distant kits off and fills in missing neighbours. Restart and SpawnLeveledUpKits rebuild the
 * grid around the player, and the latter keeps live kits in fadedKits until RecycleFadedKitFish
 * returns them to their pools.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class KitManager : MonoBehaviour
{
    public static KitManager instance = null;

    /// <summary>
    /// Each entry is one difficulty level: its spawnLevel, the kit prefabs used at that level and a
    /// default starting kit.
    /// </summary>
    [SerializeField] private PlatformDifficultyContainer[] kits = null;

    private int maxSpawnLevel = 0;


    /// <summary>
    /// Every instance created in Awake, grouped by spawn level.
    /// </summary>
    private Dictionary<int, List<GameObject>> allSpawnedKits = new Dictionary<int, List<GameObject>>();
    /// <summary>
    /// Idle kit instances per spawn level, taken by SpawnKit and handed back by Restart and the
    /// fade handling.
    /// </summary>
    private Dictionary<int, RecycleList> kitPools = new Dictionary<int, RecycleList>();
    private Dictionary<int, List<GameObject>> prefabsByLevel = new Dictionary<int, List<GameObject>>();

    /// <summary>
    /// The outer key is the grid x and the inner key the grid y.
    /// </summary>
    private Dictionary<int, Dictionary<int, Kit>> kitLocations = new Dictionary<int, Dictionary<int, Kit>>(); // facilitates finding kit by location

    private Vec2Int currentKitPos = new Vec2Int();

    private List<Kit> fadedKits = new List<Kit>();

    private void Awake()
    {
        instance = this;

        // Kits spawning first, so they spawn behind
        for (int i = 0; i < kits.Length; ++i)
        {
            // Pre-creates grid columns 0 to kits.Length-1; Start relies on column 0 existing.
            kitLocations[i] = new Dictionary<int, Kit>();

            if (!allSpawnedKits.ContainsKey(kits[i].spawnLevel))
            {
                allSpawnedKits[kits[i].spawnLevel] = new List<GameObject>();
            }

            if (!kitPools.ContainsKey(kits[i].spawnLevel))
            {
                kitPools[kits[i].spawnLevel] = new RecycleList();
            }

            if(!prefabsByLevel.ContainsKey(kits[i].spawnLevel))
            {
                prefabsByLevel[kits[i].spawnLevel] = new List<GameObject>();
            }

            for (int j = 0; j < kits[i].levelKits.Length; ++j)
            {
                // Each level's prefab list feeds the random pick in SpawnKit; entries sharing a
                // spawnLevel have their kits pooled together.
                prefabsByLevel[kits[i].spawnLevel].Add(kits[i].levelKits[j].gameObject);

                GameObject kitObj = Instantiate(kits[i].levelKits[j].gameObject);

                allSpawnedKits[kits[i].spawnLevel].Add(kitObj);
                kitPools[kits[i].spawnLevel].Recycle(kitObj);
            }

            if (kits[i].spawnLevel > maxSpawnLevel)
            {
                maxSpawnLevel = kits[i].spawnLevel;
            }
        }
    }

    private void Start()
    {
        // The starting cell uses the default kit, and SetLocationRaw centres it on the player.
        kitLocations[currentKitPos.x][currentKitPos.y] = SpawnKit(currentKitPos, true);
        kitLocations[currentKitPos.x][currentKitPos.y].SetLocationRaw(currentKitPos, Player.instance.transform.position); // sets current and surrounding kits in one go
        kitLocations[currentKitPos.x][currentKitPos.y].ForceSpawners(true);

        GenerateSurroundingKits(currentKitPos);
    }

    public void PlayerExitedRegion(Vec2Int block)
    {

    }

    public void PlayerEnteredRegion(Vec2Int block)
    {
        currentKitPos = block;

        foreach (int i in kitLocations.Keys)
        {
            foreach (Kit kit in kitLocations[i].Values)
            {
                kit.UpdateBasedOnPlayerRegion(block);
            }
        }

        // Kits more than one cell away have already switched themselves off before the ring around
        // the new cell is filled.
        GenerateSurroundingKits(currentKitPos);
    }

    public void GenerateSurroundingKits(Vec2Int block)
    {
        Vec2Int newPos = block;
        newPos.x += 1;

        // Only the left and right columns are created here; the vertical and corner checks below
        // expect columns x-1, x and x+1 to exist.
        if (!kitLocations.ContainsKey(newPos.x))
        {
            kitLocations[newPos.x] = new Dictionary<int, Kit>();
        }

        if (!kitLocations[newPos.x].ContainsKey(newPos.y))
        {
            // Occupied cells are kept as they are, so only empty cells get a new kit.
            kitLocations[newPos.x][newPos.y] = SpawnKit(newPos);
            // Each neighbour is placed from the centre of the kit at block, which must already be
            // in the grid, offset by the new kit's own rect size.
            kitLocations[newPos.x][newPos.y].SetLocationWithOffset(newPos, block, IcyUtils.xy(kitLocations[block.x][block.y].transform.position) + kitLocations[block.x][block.y].localRect.center);
        }


        newPos = block;
        newPos.x -= 1;

        if (!kitLocations.ContainsKey(newPos.x))
        {
            kitLocations[newPos.x] = new Dictionary<int, Kit>();
        }

        if (!kitLocations[newPos.x].ContainsKey(newPos.y))
        {
            kitLocations[newPos.x][newPos.y] = SpawnKit(newPos);
            kitLocations[newPos.x][newPos.y].SetLocationWithOffset(newPos, block, IcyUtils.xy(kitLocations[block.x][block.y].transform.position) + kitLocations[block.x][block.y].localRect.center);
        }


        newPos = block;
        newPos.y += 1;

        if (!kitLocations[newPos.x].ContainsKey(newPos.y))
        {
            kitLocations[newPos.x][newPos.y] = SpawnKit(newPos);
            kitLocations[newPos.x][newPos.y].SetLocationWithOffset(newPos, block, IcyUtils.xy(kitLocations[block.x][block.y].transform.position) + kitLocations[block.x][block.y].localRect.center);
        }

        newPos = block;
        newPos.y -= 1;

        if (!kitLocations[newPos.x].ContainsKey(newPos.y))
        {
            kitLocations[newPos.x][newPos.y] = SpawnKit(newPos);
            kitLocations[newPos.x][newPos.y].SetLocationWithOffset(newPos, block, IcyUtils.xy(kitLocations[block.x][block.y].transform.position) + kitLocations[block.x][block.y].localRect.center);
        }

        // CORNERS
        newPos = block;
        newPos.x += 1;
        newPos.y += 1;

        if (!kitLocations[newPos.x].ContainsKey(newPos.y))
        {
            kitLocations[newPos.x][newPos.y] = SpawnKit(newPos);
            kitLocations[newPos.x][newPos.y].SetLocationWithOffset(newPos, block, IcyUtils.xy(kitLocations[block.x][block.y].transform.position) + kitLocations[block.x][block.y].localRect.center);
        }

        newPos = block;
        newPos.x += 1;
        newPos.y -= 1;

        if (!kitLocations[newPos.x].ContainsKey(newPos.y))
        {
            kitLocations[newPos.x][newPos.y] = SpawnKit(newPos);
            kitLocations[newPos.x][newPos.y].SetLocationWithOffset(newPos, block, IcyUtils.xy(kitLocations[block.x][block.y].transform.position) + kitLocations[block.x][block.y].localRect.center);
        }

        newPos = block;
        newPos.x -= 1;
        newPos.y += 1;

        if (!kitLocations[newPos.x].ContainsKey(newPos.y))
        {
            kitLocations[newPos.x][newPos.y] = SpawnKit(newPos);
            kitLocations[newPos.x][newPos.y].SetLocationWithOffset(newPos, block, IcyUtils.xy(kitLocations[block.x][block.y].transform.position) + kitLocations[block.x][block.y].localRect.center);
        }

        newPos = block;
        newPos.x -= 1;
        newPos.y -= 1;

        if (!kitLocations[newPos.x].ContainsKey(newPos.y))
        {
            kitLocations[newPos.x][newPos.y] = SpawnKit(newPos);
            kitLocations[newPos.x][newPos.y].SetLocationWithOffset(newPos, block, IcyUtils.xy(kitLocations[block.x][block.y].transform.position) + kitLocations[block.x][block.y].localRect.center);
        }


    }

    /// <param name="block">Position of the kit to be spawned</param>
    private Kit SpawnKit(Vec2Int block, bool defaultKit = false)
    {
        // Player level over the interval picks the kit level, capped at the highest; level 12 with
        // interval 5 gives 2.
        int levelIndex = Mathf.Min(Mathf.FloorToInt(Player.instance.level / Player.instance.majorTransformationIntervals), maxSpawnLevel);

        Kit newKit = null;

        if (!defaultKit)
        {
            // The pool is given a random prefab of this level.
            newKit = kitPools[levelIndex].RetrieveOrCreateRandom(IcyUtils.GetRandom(prefabsByLevel[levelIndex])).GetComponent<Kit>();
        }
        else
        {
            // The default kit is one shared instance per level rather than a pooled one, which is
            // why Restart only deactivates it.
            newKit = kits[levelIndex].GetDefaultKit().GetComponent<Kit>();
            newKit.gameObject.SetActive(true);
            newKit.defaultKit = true;
        }

        newKit.kitLevel = levelIndex;
        newKit.enabled = true;

        // Spawners switched off by SpawnLeveledUpKits or DisableAllActiveSpawners are turned back
        // on; Init runs before the caller sets the location.
        newKit.SetSpawnerStatus(true);

        newKit.Init();

        return newKit;
    }

    public void Restart()
    {

        for (int i = 0, l=fadedKits.Count; i < l; ++i) // fish should be cleared upon intervals, so there shouldn't be any faded kits on restart
        {
            kitPools[fadedKits[i].kitLevel].Recycle(fadedKits[i].gameObject);
            fadedKits[i].enabled = true; 
        }
        fadedKits.Clear();

        foreach (int i in kitLocations.Keys)
        {
            foreach (Kit kit in kitLocations[i].Values)
            {
                if (kit.defaultKit)
                {
                    kit.gameObject.SetActive(false);
                }
                else
                {
                    // Other kits go back to their level's pool, and every column is then cleared
                    // so the rebuild starts from an empty grid.
                    kitPools[kit.kitLevel].Recycle(kit.gameObject);
                }
            }
            kitLocations[i].Clear();
        }
        kitLocations.Clear();
        currentKitPos.x = 0;
        currentKitPos.y = 0;

        kitLocations[currentKitPos.x] = new Dictionary<int, Kit>();
        kitLocations[currentKitPos.x][currentKitPos.y] = SpawnKit(currentKitPos, true);
        // Passing the same cell twice gives no grid offset, so the kit's rect centre is placed on
        // the player.
        kitLocations[currentKitPos.x][currentKitPos.y].SetLocationWithOffset(currentKitPos, currentKitPos, Player.instance.transform.position);

        kitLocations[currentKitPos.x][currentKitPos.y].ForceSpawners(true);

        GenerateSurroundingKits(currentKitPos);
    }

    public void SpawnLeveledUpKits()
    {
        for (int i = 0, l = fadedKits.Count; i < l; ++i) // fish should be cleared upon intervals, so there shouldn't be any faded kits on restart
        {
            kitPools[fadedKits[i].kitLevel].Recycle(fadedKits[i].gameObject);
            fadedKits[i].enabled = true;
        }
        fadedKits.Clear();

        // Default kits are only silenced; every other active kit is silenced and kept in fadedKits
        // instead of the pool, so its fish stay until RecycleFadedKitFish.
        foreach (int i in kitLocations.Keys)
        {
            foreach (Kit kit in kitLocations[i].Values)
            {
                if (kit.defaultKit)
                {
                    kit.SetSpawnerStatus(false);
                    kit.enabled = false; // it doesn't matter, since the fish will be swapped immediately. Here we just need to make sure to disable it so it won't spawn fish for teh next 5 secs or so.
                    kit.SetSpawnerStatus(false); // just to be sure

                    continue;
                }

                if (kit.isActiveAndEnabled)
                {
                    kit.SetSpawnerStatus(false); // also important
                    fadedKits.Add(kit);
                    
                    kit.enabled = false; // it doesn't matter, since the fish will be swapped immediately. Here we just need to make sure to disable it so it won't spawn fish for teh next 5 secs or so.
                    kit.SetSpawnerStatus(false); // just to be sure
                }
            }
            kitLocations[i].Clear();
        }
        kitLocations.Clear();


        // The grid is rebuilt around the current cell rather than (0,0), with the new level's
        // default kit under the player.
        kitLocations[currentKitPos.x] = new Dictionary<int, Kit>();
        kitLocations[currentKitPos.x][currentKitPos.y] = SpawnKit(currentKitPos, true);
        kitLocations[currentKitPos.x][currentKitPos.y].SetLocationRaw(currentKitPos, Player.instance.transform.position);

        kitLocations[currentKitPos.x][currentKitPos.y].ForceSpawners(true);

        GenerateSurroundingKits(currentKitPos);

    }

    /// <summary>
    /// Stops spawning in every kit in the grid; the kits stay active and in place.
    /// </summary>
    public void DisableAllActiveSpawners()
    {
        foreach (int i in kitLocations.Keys)
        {
            foreach (Kit kit in kitLocations[i].Values)
            {
                kit.SetSpawnerStatus(false);
                kit.enabled = false;
            }
        }
    }

    public void RecycleFadedKitFish()
    {
        for (int i = 0, l=fadedKits.Count; i < l; ++i)
        {
            // The kit's faded fish are recycled before the kit goes back to its pool and is
            // re-enabled.
            fadedKits[i].RecycleFadedFish();

            kitPools[fadedKits[i].kitLevel].Recycle(fadedKits[i].gameObject);
            fadedKits[i].enabled = true;
        }
        fadedKits.Clear();
    }
}
