/*
 * Spawns one pooled enemy of a rolled level when the player comes inside the spawn radius, and
 * reports when that enemy has drifted outside it so the enemy can recycle itself. canSpawn is set
 * only while the player is outside the radius, so the player must leave and come back before the
 * spawner fires again. The radius scales each frame with the camera view, and disabling the
 * spawner rolls a new level and radius.
 */
using UnityEngine;

public class EnemySpawner : Spawner 
{
	public static int enabledSpawners = 0;

	private int spawnLevel;

	protected Enemy myEnemy;
	private Transform myEnemyTransform;

	private float coolDown;

	private Transform player;
	private float cachedSpawnRadius;

	/// <summary>
	/// Squared so distance checks can compare against SqrMagnitude with no square root.
	/// </summary>
	private float SquaredRadius
	{
		get
		{
			return Mathf.Pow(SpawnRadius, 2f);
		}
	}

	public override float SpawnRadius 
	{
		get 
		{
			return cachedSpawnRadius;
		}
	}

	public override bool IsSpawned
	{
		get 
		{
			return myEnemy != null;
		}
	}

	protected override void Awake() 
	{
		canSpawn = false;
		base.Awake();
	}

	protected override void Start() 
	{
		spawnLevel = m_kit.RollSpawner(out spawnRadius);
		Recalculate(CameraController.instance.GetCameraViewDiff());

		player = Player.instance.transform;
	}

	protected override void Spawn() 
	{
		myEnemy = EnemyPool.instance.GetEnemy(spawnLevel, m_transform.position).GetComponent<Enemy>();
		// This link lets the enemy recycle through this spawner and ask it whether to despawn.
		myEnemy.mySpawner = this;
		myEnemyTransform = myEnemy.transform;
	}

	private void OnEnable() 
	{
		canSpawn = false;
		enabledSpawners++;
	}

	private void OnDisable() 
	{
		enabledSpawners--;
		spawnLevel = m_kit.RollSpawner(out spawnRadius);

		if(CameraController.instance != null && CameraController.instance.GetCamera() != null) {
			Recalculate(CameraController.instance.GetCameraViewDiff());
		}
	}

	public override void DisableSpawnedObject() 
	{
		if(myEnemy != null && myEnemy.gameObject.activeSelf) {
			myEnemy.DisableEnemy();
		}
	}

	public override void DisableFadedObject() 
	{
		if(myEnemy != null && myEnemy.CheckFadeCondition() && myEnemy.gameObject.activeSelf) {
			myEnemy.DisableEnemy();
		}
	}

	public void RemoveSpawnedObject() 
	{
		myEnemy = null;
		myEnemyTransform = null;
	}

	public bool ShouldDespawn() 
	{
		
		// Fetches the transform lazily when Spawn didn't store it.
		if(myEnemyTransform == null && myEnemy != null) {
			myEnemyTransform = myEnemy.transform;
		}

		float sqrMag = Vector2.SqrMagnitude((Vector2)myEnemyTransform.position - (Vector2)player.position);

		if(sqrMag > SquaredRadius) {
			return true;
		} 
		return false;
	}

	private void Update()
	{
		cachedSpawnRadius = spawnRadius * CameraController.instance.GetCameraViewDiff();

		if(myEnemy == null) {
			float sqrMag = Vector2.SqrMagnitude((Vector2)m_transform.position - (Vector2)player.position);
			if (sqrMag < SquaredRadius) 
			{
				if (canSpawn) 
				{
					Spawn();
					canSpawn = false;
				}

			} 
			else 
			{
				canSpawn = true;
			}
		}
	}
}
