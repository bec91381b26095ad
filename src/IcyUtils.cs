/*
 * Stateless extension helpers shared across the game: random element picks, vector swizzles and
 * scaling, stack-like list removal, range and colour checks, recursive layer changes and
 * case-insensitive enum parsing.
 */
using System.Collections.Generic;
using UnityEngine;

public static class IcyUtils
{
    /// <summary>
    /// Random.Range with int arguments excludes the upper bound, so the index runs from 0 to
    /// Length-1, and an empty array throws.
    /// </summary>
    public static T GetRandom<T>(this T[] arr)
    {
        return arr[Random.Range(0, arr.Length)];
    }

    public static T GetRandom<T>(this List<T> list)
    {
        return list[Random.Range(0, list.Count)];
    }

    public static Vector2 xy(this Vector3 value)
    {
        return new Vector2(value.x, value.y);
    }

    public static Vector2 yz(this Vector3 value)
    {
        return new Vector2(value.y, value.z);
    }

    public static Vector2 xz(this Vector3 value)
    {
        return new Vector2(value.x, value.z);
    }
    public static Vector3 asVec3(this Vector2 value, float zVal = 0)
    {
        return new Vector3(value.x, value.y, zVal);
    }

    /// <summary>
    /// Vector3 is a struct, so value is a copy: the caller's vector is unchanged and the
    /// component-wise product is returned, e.g. (1,2,3) by (2,0,-1) gives (2,0,-3).
    /// </summary>
    public static Vector3 ScaleVec(this Vector3 value, Vector3 rhs)
    {
        value.x *= rhs.x;
        value.y *= rhs.y;
        value.z *= rhs.z;
        return value;
    }
    public static Vector2 ScaleVec(this Vector2 value, Vector2 rhs)
    {
        value.x *= rhs.x;
        value.y *= rhs.y;
        return value;
    }

    public static Vector3 Abs(this Vector3 value)
    {
        return new Vector3(Mathf.Abs(value.x), Mathf.Abs(value.y), Mathf.Abs(value.z));
    }

    /// <summary>
    /// Removes and returns the last element in stack order, and an empty list throws because the
    /// index is -1.
    /// </summary>
    public static T Pop<T>(this List<T> list)
    {
        T value = list[list.Count - 1];
        list.RemoveAt(list.Count - 1);
        return value;
    }

    public static T GetAndRemove<T>(this List<T> list, int index)
    {
        T val = list[index];
        list.RemoveAt(index);
        return val;
    }

    /// <summary>
    /// Both ends are inclusive and the bounds may come in either order, so 5.InRange(2, 8) and
    /// 5.InRange(8, 2) are both true.
    /// </summary>
    public static bool InRange(this int val, int min, int max)
    {
        return ((val <= max && val >= min) ||
                    (val <= min && val >= max));
    }

    /// <summary>
    /// The comparisons are exact, so only fully transparent black, the default Color, counts as
    /// empty.
    /// </summary>
    public static bool IsEmpty(this Color col)
    {
        return (col.r == 0 && col.g == 0 && col.b == 0 && col.a == 0);
    }

    /// <summary>
    /// Works depth-first, setting the object's layer before each child subtree.
    /// </summary>
    public static void ChangeLayersRecursively(this GameObject obj, int newLayer)
    {
        obj.layer = newLayer;

        Transform tr = obj.transform;
        int childCount = tr.childCount;

        for (int i = 0; i < childCount; ++i)
            ChangeLayersRecursively(tr.GetChild(i).gameObject, newLayer);
    }

    public static void SetX(this ref Vector2 vec, float x)
    {
        vec.x = x;
    }
    public static void SetY(this ref Vector2 vec, float y)
    {
        vec.y = y;
    }

    public static void SetXY(this ref Vector2 vec, float x, float y)
    {
        vec.x = x;
        vec.y = y;
    }

    public static void SetX(this ref Vector3 vec, float x)
    {
        vec.x = x;
    }
    public static void SetY(this ref Vector3 vec, float y)
    {
        vec.y = y;
    }
    public static void SetZ(this ref Vector3 vec, float z)
    {
        vec.z = z;
    }

    public static void SetXY(this ref Vector3 vec, float x, float y)
    {
        vec.x = x;
        vec.y = y;
    }

    public static void SetXY(this ref Vector3 vec, Vector2 newPos)
    {
        vec.x = newPos.x;
        vec.y = newPos.y;
    }

    public static void SetXZ(this ref Vector3 vec, float x, float z)
    {
        vec.x = x;
        vec.z = z;
    }

    public static void SetYZ(this ref Vector3 vec, float y, float z)
    {
        vec.y = y;
        vec.z = z;
    }

    /// <summary>
    /// Passing true makes the match case-insensitive, an unknown name throws, and T must be an enum
    /// type.
    /// </summary>
    public static T ParseEnum<T>(string enumName)
    {
        return (T)System.Enum.Parse(typeof(T), enumName, true);
    }
}
