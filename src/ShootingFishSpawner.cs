/*
 * Every spawnCheckIntervals seconds rolls against a curve of game time and may create a shooting
 * fish.
 */
using UnityEngine;

public class ShootingFishSpawner : MonoBehaviour {
    [SerializeField]
    private GameObject shootingFishPrefab;
    [SerializeField]
    private AnimationCurve spawnChance;
    [SerializeField]
    private float spawnCheckIntervals = 5;
    private float currentCheckTimer = 0;

    // Update is called once per frame
    void Update()
    {
        currentCheckTimer -= Time.deltaTime;
        if (currentCheckTimer < 0)
        {
            float gameTime = GameController.GetGameTime();
            float value = spawnChance.Evaluate(gameTime); // 0 - 100
            int roll = Random.Range(0, 100);
            // The roll is 0 to 99, so a curve value of 37.8 floors to 37 and rolls 0 to 36 spawn,
            // a 37 in 100 chance.
            if (roll < Mathf.Floor(value))
            {
                Instantiate<GameObject>(shootingFishPrefab);
            }

            currentCheckTimer = spawnCheckIntervals;
        }
    }
}
