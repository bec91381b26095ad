/*
 * Writes the current game time into this object's Text every frame, formatted with two decimals.
 */
using UnityEngine;
using UnityEngine.UI;

public class GetGameTime : MonoBehaviour
{
  private Text textObj;

  private void Start()
  {
    textObj = GetComponent<Text>();
  }

  private void Update()
  {
    textObj.text = GameController.GetGameTime().ToString("00.00");
  }
}
