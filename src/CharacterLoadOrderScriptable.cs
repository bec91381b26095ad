/*
 * Asset storing the ordered character list that CharacterArtLoader loads from Resources.
 */
using System;
using Malee;
using UnityEngine;
[Serializable]
public class CharList : ReorderableArray<CharacterLoaderScriptable> { }


public class CharacterLoadOrderScriptable : ScriptableObject
{
    [Reorderable]
    public CharList charList;
}
