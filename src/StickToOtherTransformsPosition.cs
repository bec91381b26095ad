/*
 * Keeps this object at another transform's position plus an offset, updated every frame.
 */
using UnityEngine;

public class StickToOtherTransformsPosition : MonoBehaviour
{
  [SerializeField] private Transform transformToFollow;
  [SerializeField] private Vector3 offset;

  private void Update()
  {
    if (transformToFollow != null)
      transform.position = transformToFollow.position + offset;
  }

  public void Follow(Transform _transformToFollow, Vector3 _offset)
  {
    transformToFollow = _transformToFollow;
    offset = _offset;
    // Applies the new position right away instead of waiting for the next frame.
    Update();
  }
}
