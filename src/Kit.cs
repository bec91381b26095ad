/*
 * Defines a rectangular map tile that owns a set of spawners and the per-level spawn odds they
 * draw from. On Awake the kit links its child spawners and adjusts the enabled percentages until
 * they sum to 100; KitManager then calls Init, which rescales the tile and initialises the
 * spawners, and places it with one of the SetLocation methods. Each frame it tells KitManager when
 * the player enters or leaves its rectangle, and switches a rolling batch of unspawned spawners on
 * or off by whether they are within camera view.
 */
using UnityEngine;
using EntityExtensions;

/// <summary>
/// Per-level spawn weights: levels is a bit mask over the LEVELCOUNT slots, and only slots whose
/// bit is set take part in the percentage and radius arrays.
/// </summary>
[System.Serializable]
public class SpawnPercentages
{
    public const int LEVELCOUNT = 18;

    [EnumFlags]
    public SpawnLevels levels;

    [Range(0, 100)]
    public int[] percentArr = new int[LEVELCOUNT];

    public float[] spawnRadiusArr = new float[LEVELCOUNT];
}
/// <summary>
/// A grid tile placed by KitManager; localRect is its area relative to its own position.
/// </summary>
public class Kit : MonoBehaviour
{
    public Rect localRect;

    [SerializeField]
    private SpawnPercentages spawnSetup;

    [System.NonSerialized]
    public Vector2 bottomLeft;
    [System.NonSerialized]
    public Vector2 topRight;

    [HideInInspector]
    public Spawner[] spawners;
    
    private bool active;

    private Vec2Int m_location;
    [HideInInspector]
    public int kitLevel;

    private int currentSpawnerUpdateItter;

    [HideInInspector]
    public bool defaultKit;
    

    [SerializeField]
    private float scale = 1;
    /// <summary>
    /// Rate of the round-robin spawner check; at 60 frames per second it gives ceil(100/60)=2
    /// spawners per frame.
    /// </summary>
    private float spawnersToUpdatePerSecond = 100;

    void Awake()
    {
        spawners = GetComponentsInChildren<Spawner>(true);
        for (int i = 0; i < spawners.Length; ++i)
        {
            spawners[i].SetKit(this);
        }

        int spawnLevel      = (int)spawnSetup.levels;
        int sumOfValid      = 0;

        //Sum equal to  100
        for (int i = 0; i < SpawnPercentages.LEVELCOUNT; ++i)
        {
            //only included if included
            if ((spawnLevel & (1<<i)) != 0)
            {
                sumOfValid      +=  spawnSetup.percentArr[i];
            }
        }
        // Each pass adds or removes 1 from each enabled slot in turn until the sum is exactly 100,
        // and removal skips slots at 1 or below; weights 30 and 50 gain 1 each per pass and end at
        // 40 and 60.
        while (sumOfValid != 100 && spawnLevel != 0) {
            int modAmount = sumOfValid > 100 ? -1 : 1;

            for (int i = 0; i < SpawnPercentages.LEVELCOUNT; ++i)
            {
                if ((spawnLevel & (1 << i)) != 0)
                {
                    if (modAmount > 0 || spawnSetup.percentArr[i] > 1) {
                        sumOfValid      += modAmount;
                        spawnSetup.percentArr[i] += modAmount;

                            if (sumOfValid == 100) {
                                break;
                            }
                    }
                }
            }

        }                      
    }

    public void Init()
    {
        RecalculateRect();
        InitSpawners();
    }

    /// <summary>
    /// Returns a weighted random enabled level index: with weights 40 and 60, rolls 1 to 40 pick
    /// the first and 41 to 100 the second, and that level's radius comes out through spawnRadius.
    /// </summary>
    public int RollSpawner(out float spawnRadius)
    {
        int spawnLevel      = (int)spawnSetup.levels;
        int roll            = Random.Range(1, 101);

        int prevRoll        = 0;

        for (int i = 0; i < SpawnPercentages.LEVELCOUNT; i++)
        {
            //only included if included
            if ((spawnLevel & (1 << i)) != 0)
            {
                prevRoll            += spawnSetup.percentArr[i];
                
                if (roll <= prevRoll)
                {
                    spawnRadius     = spawnSetup.spawnRadiusArr[i];
                    return              i;
                }
            }
        }

        // Reached when the enabled weights never cover the roll, for example when no level bit is
        // set.
        spawnRadius         = 0;
        Debug.LogError              ("SPAWNER ROLL FAILED!");
        return 0;
    }

    private void InitSpawners()
    {
        for (int i = 0; i < spawners.Length; i++)
        {
            spawners[i].Recalculate(CameraController.instance.GetCameraViewDiff());
            spawners[i].Init();
        }
    }

    /// <summary>
    /// localRect is converted out of the current transform scale, the scale is set to the uniform
    /// scale field, and the rect is scaled by it; after the first call the transform already holds
    /// that scale, so repeated Init calls on a recycled kit give the same rect.
    /// </summary>
    private void RecalculateRect()
    {
        Vector2 pos     = localRect.position;
        pos.x    /= transform.localScale.x;
        pos.y    /= transform.localScale.y;
        localRect.position = pos;

        localRect.width  /= transform.localScale.x;
        localRect.height /= transform.localScale.y;

        Vector3 newScale = new Vector3();

        newScale.x      = scale;
        newScale.y      = scale;
        newScale.z      = 1;

        transform.localScale = newScale;

        localRect.size *= scale;
        localRect.position *= scale;
    }

    void OnDisable()
    {
        for (int i = 0; i < spawners.Length; ++i)
        {
            spawners[i].gameObject.SetActive(false);
        }
    }

    public void SetLocationWithOffset(Vec2Int loc, Vec2Int spawnedByLoc, Vector2 spawnPos)
    {
        m_location          = loc;

        Vector2 pos     = spawnPos;

        // The new kit sits whole rect sizes away from the spawning kit's centre, then shifts so
        // its own rect centre lands there; neighbour (1,0) of (0,0) with size (20,20) lands 20
        // units to the right.
        pos             += (loc - spawnedByLoc) * localRect.size;
        pos             -= localRect.center;

        transform.position  = pos;
    }

    public void SetLocationRaw(Vec2Int loc, Vector2 centrePos)
    {
        m_location          = loc;

        // Places the kit so its rect centre lands on centrePos.
        centrePos           -= localRect.center;

        transform.position  = centrePos;

    }
    public Vec2Int Getlocation()
    {
        return m_location;
    }

    void Update()
    {
        // KitManager hears about entering or leaving only on the frame containment changes.
        if (localRect.Contains(Player.instance.transform.position - transform.position))
        {
            if (!active)
            {
                active = true;
                KitManager.instance.PlayerEnteredRegion(m_location);
            }
        }
        else {
            if (active) {
                KitManager.instance.PlayerExitedRegion(m_location);
                active = false;
            }
        }

        Vector3 spawnedPos, diffVec;

        // Update a minimum 1 spawner per frame, if need
        // be, we increase the number of spawners updated
        // in a given frame.
        int updateForThisFrame = Mathf.CeilToInt(spawnersToUpdatePerSecond * Time.deltaTime);
        int consecutiveNull    = 0;
        for (int i = 0; i < updateForThisFrame; ++i) {
           currentSpawnerUpdateItter ++;
           // Loop around
           if (currentSpawnerUpdateItter >= spawners.Length) {
                currentSpawnerUpdateItter = 0;
            }

            var s = spawners[currentSpawnerUpdateItter];

            // Spawners with a live spawned object do not count toward the batch; more than five
            // such skips in one frame end the batch early.
            if (s.IsSpawned) {
                i --;

                consecutiveNull ++;
                if (consecutiveNull > 5) {
                    break;
                }

                continue;    
            }

            spawnedPos = s.transform.position;
            diffVec = Player.instance.transform.position - s.transform.position;

            diffVec.z = 0;
            diffVec.Normalize();

            Vector3 spawnPoint = spawnedPos + diffVec * s.SpawnRadius;


            // We need to transform the position
            // of this spawner onto the camera.
            // We're just checking a radius for
            // now for speed.
            if (CameraController.instance.CheckRadiusInCamera(spawnedPos, -diffVec, Mathf.Pow(s.SpawnRadius * 2, 2))) {
                if (!s.gameObject.activeSelf) {
                    s.gameObject.SetActive(true);
                }
            } else {
                if (s.gameObject.activeSelf) {
                    s.gameObject.SetActive(false);
                }
            }
        } 
    }

    public void SetSpawnerStatus(bool status)
    {
        for (int i = 0; i < spawners.Length; ++i)
        {
            spawners[i].enabled = status;
        }
    }

    /// <summary>
    /// Every spawner object is activated whatever the camera shows, and status decides whether it
    /// may spawn.
    /// </summary>
    public void ForceSpawners(bool status) {
        int len = spawners.Length;
        for (int i = 0 ; i < len; ++i) {
            spawners[i].gameObject.SetActive(true);
            spawners[i].SetCanSpawn(status);
        }
    }

    public void UpdateBasedOnPlayerRegion(Vec2Int pos)
    {
        var diff = m_location - pos;
        var floatDiff = new Vector2(diff.x, diff.y);
        // Straight-line distance in grid cells; the 1.5 cutoff keeps the eight neighbours
        // (diagonal about 1.41) active and turns off anything two cells away.
        float dist = Mathf.Sqrt(Mathf.Abs(floatDiff.x * floatDiff.x) + Mathf.Abs(floatDiff.y * floatDiff.y));

        if (dist >= 1.5f)
        {
            if (isActiveAndEnabled)
            {
                gameObject.SetActive(false);
            }
        }
        else
        {
            if (!isActiveAndEnabled)
            {
                gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Recycles all active fish
    /// </summary>
    public void RecycleActiveFish()
    {
        for (int i = 0; i < spawners.Length; ++i)
        {
            spawners[i].DisableSpawnedObject();
        }
    }
    /// <summary>
    /// Recycles faded fish (only recommened when player is restarting)
    /// </summary>
    public void RecycleFadedFish()
    {
        for (int i = 0; i < spawners.Length; ++i)
        {
            spawners[i].DisableFadedObject();
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color = ColorDefs.AliceBlue;
        // Draws the tile rect and a small marker at its centre.
        Vector2 pos = transform.position.xy() + localRect.center;
        Gizmos.DrawWireCube(pos, localRect.size);

        Gizmos.color = ColorDefs.LimeGreen;
        Gizmos.DrawWireCube(pos, Vector3.one * 0.5f);
    }
}
