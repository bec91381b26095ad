/*
 * Pools copies of prefabs. GetObj reuses a recycled copy of the prefab, or instantiates one, and
 * activates it at the given position. Recycle deactivates a copy and keeps it for the next GetObj
 * of its prefab; an object the pool did not make is only deactivated.
 */
using UnityEngine;
using System.Collections.Generic;

public static class ObjectPool
{
    private static Dictionary<GameObject, Stack<GameObject>> pools = new Dictionary<GameObject, Stack<GameObject>>();
    private static Dictionary<GameObject, GameObject> prefabOf = new Dictionary<GameObject, GameObject>();

    public static GameObject GetObj(GameObject prefab, Vector3 pos)
    {
        Stack<GameObject> pool;
        GameObject obj = null;
        if (pools.TryGetValue(prefab, out pool))
        {
            // Copies destroyed along with their scene are skipped.
            while (obj == null && pool.Count > 0)
                obj = pool.Pop();
        }

        if (obj == null)
        {
            obj = Object.Instantiate(prefab, pos, Quaternion.identity);
            prefabOf[obj] = prefab;
        }

        obj.transform.position = pos;
        obj.SetActive(true);
        return obj;
    }

    public static void Recycle(GameObject obj)
    {
        GameObject prefab;
        if (prefabOf.TryGetValue(obj, out prefab))
            Recycle(prefab, obj);
        else
            obj.SetActive(false);
    }

    public static void Recycle(GameObject prefab, GameObject obj)
    {
        obj.SetActive(false);
        prefabOf[obj] = prefab;

        Stack<GameObject> pool;
        if (!pools.TryGetValue(prefab, out pool))
            pools[prefab] = pool = new Stack<GameObject>();
        if (!pool.Contains(obj))
            pool.Push(obj);
    }
}
