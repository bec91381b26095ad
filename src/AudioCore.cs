/*
 * Audio enums: whether a sub-item is a clip or an item, and how sub-items are picked.
 */
using UnityEngine;

public enum AudioSubItemType
{
    Clip,
    Item,
}

public enum AudioPickSubItemMode
{
    Disabled,
    Random,
    RandomNotSameTwice,
    Sequence,
    SequenceWithRandomStart,
    AllSimultaneously,
    TwoSimultaneously,
    StartLoopSequenceWithFirst,
    RandomNotSameTwiceOddsEvens,
}
