/*
 * Keeps a 3×3 grid of background tiles centred on the player's grid cell, with one
 * pre-instantiated set of nine hidden tiles per prefab. Update finds the tile the player has
 * entered and rebuilds the grid around it. UpgradeBackgroundkits advances to the next set, fading
 * the old set's material towards a fixed alpha before disabling it. Restart, subscribed to
 * GameController.ResetGame, returns to set 0 at cell (0, 0) with the material colours captured in
 * Start.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BackgroundParallax : MonoBehaviour
{
    public static BackgroundParallax instance = null;

    [SerializeField] BackgroundKit[] backgroundKitPrefabs;
    [SerializeField] Material[] backgroundMaterials;
    Color[] defaultCols;

    int playerX;
    int playerY;

    List<BackgroundKit[]> backgroundkits = new List<BackgroundKit[]>();
    /// <summary>
    /// Index of the active set; -1 until Start's UpgradeBackgroundkits call makes it 0.
    /// </summary>
    int current = -1;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
		for (int i = 0; i < backgroundKitPrefabs.Length; i++)
		{
			backgroundkits.Add(new BackgroundKit[9]);
			for (int x = 0; x < 9; x++)
			{
				backgroundkits[i][x] = Instantiate(backgroundKitPrefabs[i].gameObject).GetComponent<BackgroundKit>();
				backgroundkits[i][x].gameObject.SetActive(false);
			}
		}
		UpgradeBackgroundkits();


		defaultCols = new Color[backgroundMaterials.Length];
		for ( int i =0; i < defaultCols.Length; i++ )
		{
			defaultCols[i] = backgroundMaterials[i].color;
		}

		GameController.ResetGame += Restart;
    }

    void Update()
    {
        for (int i = 0; i < 9; i++)
        {
            // Tiles already at the player's cell are skipped, and the first tile found containing
            // the player becomes the new centre; the break matters because UpdateKitPositions has
            // just moved every tile.
            if (backgroundkits[current][i].location.x != playerX || backgroundkits[current][i].location.y != playerY)
            {
                if (backgroundkits[current][i].CheckPointInRect(Player.instance.transform.position.xy()))
                {
                    playerX = backgroundkits[current][i].location.x;
                    playerY = backgroundkits[current][i].location.y;
                    UpdateKitPositions();
                    break;
                }
            }
        }
    }

    void UpdateKitPositions()
    {
        for (int i = 0; i < 9; i++)
        {
            // Index i maps to offsets from -1 to 1: i = 5 gives x = 1, y = 0, so with the player
            // at cell (2, 3) and width 20 that tile goes to x = 60 at cell (3, 3).
            int x = i % 3;
            x = x - 1;
            int y = Mathf.FloorToInt(i / 3);
            y = y - 1;
            backgroundkits[current][i].transform.position = new Vector3((playerX + x) * backgroundkits[current][i].backgroundRect.width,
                (playerY + y) * backgroundkits[current][i].backgroundRect.height, 0);
            backgroundkits[current][i].location.x = playerX + x;
            backgroundkits[current][i].location.y = playerY + y;
        }
    }



	public void UpgradeBackgroundkits()
    {
        int old = current;
        current++;

        // FADE AND DISABLE the background that we just moved away from (old)
        if (old >= 0)
            StartCoroutine(FadeAndDisableLastBackground(old, 2.5f));

        // ENABLE the new background
        for (int i = 0; i < 9; i++)
        {
            // ENABLING NEW BACKGROUND
            backgroundkits[current][i].gameObject.SetActive(true);
        }

        // Start the new background where we are in the worldspace
        playerX = Mathf.RoundToInt(Player.instance.transform.position.x / backgroundkits[current][0].backgroundRect.width);
        // Rounds world position to a cell, e.g. x = 35 with width 20 gives 1.75, so cell 2.
        playerY = Mathf.RoundToInt(Player.instance.transform.position.y / backgroundkits[current][0].backgroundRect.height);

        UpdateKitPositions();
	}

	// Reset Background back to the default
	void Restart()
	{
		StopAllCoroutines ();
		for ( int i = 0; i < backgroundkits.Count; i++ )
		{
			// Indexes materials by kit set, so it relies on at least as many materials as prefabs.
			backgroundMaterials[i].color = defaultCols[i];
		}

        // DISABLE ALL BACKGROUNDS (a fade stopped above leaves the previous one on)
        for ( int i = 0; i < backgroundkits.Count; i ++ )
        {
            for (int x = 0; x < 9; x++)
                backgroundkits[i][x].gameObject.SetActive(false);
        }
        current = 0;
        // ENABLE the first
        for (int i = 0; i < 9; i++)
        {
            // ENABLING NEW BACKGROUND
            backgroundkits[current][i].gameObject.SetActive(true);
        }

        playerX = 0;
        playerY = 0;
        UpdateKitPositions();
    }

	IEnumerator FadeAndDisableLastBackground(int id, float fadeTime)
	{        
		float timer = 0f;

		Color newCol = defaultCols[id];
		newCol.a = 0.47058824f;

		while ( timer < fadeTime )
		{
			timer += Time.deltaTime;

			// Only alpha differs between the two colours, so the set fades in place over fadeTime;
			// Lerp clamps the final overshoot past 1.
			backgroundMaterials[id].color = Color.Lerp(defaultCols[id], newCol, timer/fadeTime );
			yield return null;
		}


		int length = backgroundkits[id].Length;

		for (int i = 0; i < length+1; i++)
		{
			if (i < length)
				backgroundkits[id][i].gameObject.SetActive(false);
		}

		yield return null;
	}

	void OnApplicationQuit()
	{
		for ( int i =0; i < backgroundMaterials.Length; i++ )
		{
			backgroundMaterials[i].color = defaultCols[i];
		}
	}
}
