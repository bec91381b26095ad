/*
 * Base of the kit spawners. Each spawner belongs to a kit, which sets itself through SetKit,
 * rescales the spawn radius by the camera's view change through Recalculate and calls Init when
 * the kit is laid out. canSpawn gates the next spawn; subclasses spawn when the player comes inside
 * SpawnRadius. Every spawner is listed statically so RespawnAllObjects can clear what all of them
 * have spawned at the start of a round and let them spawn again.
 */
using UnityEngine;
using System.Collections.Generic;

public abstract class Spawner : MonoBehaviour
{
    private static List<Spawner> allSpawners = new List<Spawner>();

    protected bool canSpawn;
    protected float spawnRadius;
    protected Kit m_kit;
    protected Transform m_transform;

    private float scaledSpawnRadius;

    public virtual float SpawnRadius
    {
        get
        {
            return scaledSpawnRadius;
        }
    }

    public abstract bool IsSpawned { get; }

    protected virtual void Awake()
    {
        m_transform = transform;
        Register();
    }

    protected virtual void Start()
    {
        Recalculate(CameraController.instance.GetCameraViewDiff());
    }

    protected virtual void OnDestroy()
    {
        allSpawners.Remove(this);
    }

    protected abstract void Spawn();

    public abstract void DisableSpawnedObject();

    public abstract void DisableFadedObject();

    /// <summary>
    /// viewDiff is the camera's current view size over its default, so a radius of 10 becomes 15
    /// once the camera has zoomed out by half again.
    /// </summary>
    public void Recalculate(float viewDiff)
    {
        scaledSpawnRadius = spawnRadius * viewDiff;
    }

    public void SetKit(Kit kit)
    {
        m_kit = kit;
        Register();
    }

    /// <summary>
    /// Readies the spawner when its kit is laid out: nothing spawns until the player has been
    /// outside the radius, unless SetCanSpawn forces it.
    /// </summary>
    public void Init()
    {
        m_transform = transform;
        canSpawn = false;
    }

    public void SetCanSpawn(bool status)
    {
        canSpawn = status;
    }

    public static void RespawnAllObjects()
    {
        for (int i = allSpawners.Count - 1; i >= 0; i--)
        {
            if (allSpawners[i] == null)
            {
                allSpawners.RemoveAt(i);
                continue;
            }
            allSpawners[i].DisableSpawnedObject();
            allSpawners[i].canSpawn = true;
        }
    }

    private void Register()
    {
        if (!allSpawners.Contains(this))
            allSpawners.Add(this);
    }
}
