/*
 * A pool of inactive objects that may be copies of several prefabs (the enemies or kits of one
 * level). RetrieveOrCreateRandom hands out a random recycled object from the whole list, so every
 * prefab in it comes back in turn; only when the list is empty does it instantiate the prefab it is
 * given, which callers pick at random from the same set.
 */
using UnityEngine;
using System.Collections.Generic;

public class RecycleList
{
    private List<GameObject> items = new List<GameObject>();

    public void Recycle(GameObject obj)
    {
        obj.SetActive(false);
        if (!items.Contains(obj))
            items.Add(obj);
    }

    public GameObject RetrieveOrCreateRandom(GameObject prefab)
    {
        GameObject obj = Retrieve();
        if (obj == null)
            obj = Object.Instantiate(prefab);
        obj.SetActive(true);
        return obj;
    }

    public GameObject RetrieveOrCreateRandom(GameObject prefab, Vector3 pos)
    {
        GameObject obj = Retrieve();
        if (obj == null)
            obj = Object.Instantiate(prefab, pos, Quaternion.identity);
        obj.transform.position = pos;
        obj.SetActive(true);
        return obj;
    }

    private GameObject Retrieve()
    {
        while (items.Count > 0)
        {
            int index = Random.Range(0, items.Count);
            GameObject obj = items[index];
            items[index] = items[items.Count - 1];
            items.RemoveAt(items.Count - 1);
            // Objects destroyed since they were recycled are dropped.
            if (obj != null)
                return obj;
        }
        return null;
    }
}
