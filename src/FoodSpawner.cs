/*
 * Spawns fifty food objects once at start, each at a random point inside the ellipse that fits the
 * playable rectangle.
 */
using UnityEngine;

public class FoodSpawner : MonoBehaviour
{
    [SerializeField]
    private Rect playableArea;
    [SerializeField]
    private GameObject foodPrefab;
    // Use this for initialization
    void Start()
    {
        Vector2 pos = Random.insideUnitCircle;
        for (int i = 0; i < 50; ++i)
        {
            pos = Random.insideUnitCircle;

            // A rect of size (10,4) keeps every point within 5 by 2 of its centre.
            pos = playableArea.center + Vector2.Scale(pos, playableArea.size * 0.5f);

            Instantiate(foodPrefab, pos, Quaternion.identity);
        }
    }
}
