/*
 * Screen cover identifiers; Length follows the last real entry and equals their count, which is 1
 * here.
 */
using UnityEngine;


/// <summary>
/// Simple enum to tell different screen covers apart.
/// </summary>
public enum ScreenCoverIDs {
    Main = 0,

    // This is always needed and the last one, because it's used in the For() for initialization.
    Length
}
