/*
 * Holds a reference to the transform under which a fish is placed.
 */
using UnityEngine;

public class FishScrollItem : MonoBehaviour
{
  public Transform fishParent;
}
