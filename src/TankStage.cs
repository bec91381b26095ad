/*
 * One tank layout (a tank level or a skin): its treasure chest and the podiums eggs sit on. Init
 * readies every podium and lays the tank's eggs on them in order; SpawnEgg puts a new egg on the
 * first free podium and RemoveEgg clears the podium holding it. A podium shows the egg model of
 * its egg's rarity and none while empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class TankStage : MonoBehaviour
{
    public TreasureChest treasureChest;

    [SerializeField]
    private FishPodium[] podiums = null;

    public void Init(List<Egg> eggs)
    {
        FindPodiums();
        for (int i = 0; i < podiums.Length; i++)
        {
            podiums[i].Init(this);
            podiums[i].eggID = -1;
            ShowEgg(podiums[i], null);
        }

        for (int i = 0; i < eggs.Count; i++)
            SpawnEgg(eggs[i]);
    }

    public void SpawnEgg(Egg egg)
    {
        FindPodiums();
        FishPodium podium = GetPodium(egg.ID);
        if (podium == null)
            podium = GetPodium(-1);
        if (podium == null)
            return;

        podium.Init(this);
        podium.eggID = egg.ID;
        ShowEgg(podium, egg);
    }

    public void RemoveEgg(Egg egg)
    {
        FishPodium podium = GetPodium(egg.ID);
        if (podium != null)
        {
            podium.eggID = -1;
            ShowEgg(podium, null);
        }
    }

    public int GetPodiumCount()
    {
        FindPodiums();
        return podiums.Length;
    }

    private FishPodium GetPodium(int eggID)
    {
        for (int i = 0; i < podiums.Length; i++)
        {
            if (podiums[i].eggID == eggID)
                return podiums[i];
        }
        return null;
    }

    private static void ShowEgg(FishPodium podium, Egg egg)
    {
        for (int i = 0; i < podium.EggAnimator.Length; i++)
        {
            if (podium.EggAnimator[i] != null)
                podium.EggAnimator[i].gameObject.SetActive(egg != null && (int)egg.eggRarity == i);
        }
    }

    private void FindPodiums()
    {
        if (podiums == null || podiums.Length == 0)
            podiums = GetComponentsInChildren<FishPodium>(true);
    }
}
