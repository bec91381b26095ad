/*
 * A last-in first-out pool of copies of one template, parented under a given transform (UI
 * elements such as points popups and warning icons). Recycle deactivates an object and keeps it;
 * RetrieveOrCreate hands back the most recently recycled one, or a new copy when none is left, and
 * activates it. ForceCreate always makes a new copy.
 */
using UnityEngine;
using System.Collections.Generic;

public class RecycleStack
{
    private Stack<GameObject> items = new Stack<GameObject>();

    public void Recycle(GameObject obj)
    {
        obj.SetActive(false);
        if (!items.Contains(obj))
            items.Push(obj);
    }

    /// <summary>
    /// worldPositionStays is passed to SetParent: false keeps the copy's local layout, as UI needs.
    /// </summary>
    public GameObject RetrieveOrCreate(GameObject template, Transform parent, bool worldPositionStays = true)
    {
        GameObject obj = null;
        while (obj == null && items.Count > 0)
            obj = items.Pop();

        if (obj == null)
            obj = ForceCreate(template, parent, worldPositionStays);
        else if (obj.transform.parent != parent)
            obj.transform.SetParent(parent, worldPositionStays);

        obj.SetActive(true);
        return obj;
    }

    public GameObject ForceCreate(GameObject template, Transform parent)
    {
        return ForceCreate(template, parent, true);
    }

    private GameObject ForceCreate(GameObject template, Transform parent, bool worldPositionStays)
    {
        GameObject obj = Object.Instantiate(template);
        obj.transform.SetParent(parent, worldPositionStays);
        return obj;
    }
}
