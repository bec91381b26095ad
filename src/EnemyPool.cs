/*
 * Keeps one recycle list per level requirement, filled at Awake with three instances of each
 * prefab that has that requirement. GetEnemy picks a random prefab of the asked level and
 * retrieves or creates an instance of it; Recycle returns an object to its level's list.
 */
using UnityEngine;
using System.Collections.Generic;

public class EnemyPool : MonoBehaviour 
{
	public static EnemyPool instance = null;

	[SerializeField] private Enemy[] data;
	private Dictionary<int, RecycleList> enemyPools;
	private Dictionary<int, List<GameObject>> enemyPrefabs;
	private Transform enemyContainer;

	public bool randomiseSwimDirections;
	[Range(0f, 45f)]
	public float randomisedSwimDirectionUpOffset = 20f;

	private void Awake() 
	{
		instance = this;
		enemyPools = new Dictionary<int, RecycleList>();
		enemyPrefabs = new Dictionary<int, List<GameObject>>();

		enemyContainer = new GameObject().transform;
		enemyContainer.name = "EnemyContainer";

		for (int i = 0; i < data.Length; i++) 
		{
			// Prefabs with the same level requirement share a bucket, so spawners ask by level,
			// not by prefab.
			if (enemyPools.ContainsKey(data[i].LevelRequirement) == false) 
			{
				enemyPools[data[i].LevelRequirement] = new RecycleList();
				enemyPrefabs[data[i].LevelRequirement] = new List<GameObject>();
			}
			enemyPrefabs[data[i].LevelRequirement].Add(data[i].gameObject);
			for (int j = 0; j < 3; j++) 
			{
				GameObject g = Instantiate(data[i].gameObject);
				enemyPools[data[i].LevelRequirement].Recycle(g);
				g.transform.SetParent(enemyContainer);
			}
		}
	}

	public GameObject GetEnemy(int levelRequirement, Vector3 position) 
	{
		// An unknown level throws KeyNotFoundException from the dictionary lookup.
		return enemyPools[levelRequirement].RetrieveOrCreateRandom(IcyUtils.GetRandom(enemyPrefabs[levelRequirement]), position);
	}

	public void Recycle(int levelRequirement, GameObject obj) 
	{
		enemyPools[levelRequirement].Recycle(obj);
	}
}
