// Stands for Malee's ReorderableList package: ReorderableArray<T>, a serializable list wrapper (its items are in the
// field `array`, as serialized data fills it), and the [Reorderable] attribute, which only affects the editor.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Malee
{
    [Serializable]
    public class ReorderableArray<T>
    {
        public List<T> array = new List<T>();

        public int Length => array.Count;
        public T this[int index] { get => array[index]; set => array[index] = value; }
        public void Add(T item) => array.Add(item);
        public void RemoveAt(int index) => array.RemoveAt(index);
        public T[] ToArray() => array.ToArray();
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class ReorderableAttribute : PropertyAttribute { }
}
