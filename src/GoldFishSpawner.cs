/*
 * Spawns a gold fish from the object pool at spawnChance percent odds: Random.Range(0,100) gives
 * 0-99, so a chance of 30 passes on 0-29.
 */
using UnityEngine;

public class GoldFishSpawner : EnemySpawner {
    [Header("0-100")]
	[SerializeField] private int spawnChance;
    [SerializeField] private GameObject prefab;

    protected override void Spawn() {
        int rand = Random.Range(0, 100);
        if(rand < spawnChance) {
            myEnemy = ObjectPool.GetObj(prefab, transform.position).GetComponent<Enemy>();
            myEnemy.mySpawner = this;
        }
    }

    public void Recycle() {
        ObjectPool.Recycle(prefab, myEnemy.gameObject);
    }
}
