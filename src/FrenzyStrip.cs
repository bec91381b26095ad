/*
 * A single frenzy indicator whose image is shown or hidden by Toggle.
 */
using UnityEngine;
using UnityEngine.UI;

public class FrenzyStrip : MonoBehaviour
{
  [SerializeField] private Image onImage;

  public void Toggle(bool status)
  {
    onImage.enabled = status;
  }
}
