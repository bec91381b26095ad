/*
 * Exposes PlaySnapAudio, which plays the Jaw_Generic clip through AudioController.
 */
using UnityEngine;

public class AnimationResponder : MonoBehaviour
{

	public void PlaySnapAudio(){
		AudioController.Play("Jaw_Generic");
	}

	public void PlayEnemySnapAudio(){
	}

}
