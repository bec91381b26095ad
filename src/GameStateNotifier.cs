/*
 * Sets the static game state from an integer enum ID.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameStateNotifier : MonoBehaviour 
{
	[EnumAction(typeof(GameStates))]
	public void SetGameState(int ID) 
	{
		GameController.currentState = (GameStates)ID;
	}
}
