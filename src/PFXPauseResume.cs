/*
 * Pauses a particle system a set time after the component is enabled and, when the pause duration
 * is positive, resumes it after that duration. Update drives both steps by comparing against
 * Time.fixedTime.
 */
using UnityEngine;

public class PFXPauseResume : MonoBehaviour 
{
	[SerializeField]
	private ParticleSystem pfxToPause = null;
	[SerializeField]
	private bool pauseChildren = true;

	[SerializeField]
	private float pauseTime = 1f;
	[SerializeField]
	private float pauseDuration = 3f;

	private float timeToPause = 0f;
	private float timeToUnpause = 0f;

	private void OnEnable()
	{
		timeToPause = Time.fixedTime + pauseTime;
	}

	private void Update()
	{
		if(timeToPause != 0f && Time.fixedTime > timeToPause)
		{
			pfxToPause.Pause(pauseChildren);
			// Zero means no pause is pending, so the pause fires only once per enable.
			timeToPause = 0f;

			if(pauseDuration > 0f)
			{
				timeToUnpause = Time.fixedTime + pauseDuration;
			}
		}
		else if(timeToUnpause != 0f && Time.fixedTime > timeToUnpause)
		{
			pfxToPause.Play(pauseChildren);
			timeToUnpause = 0f;
		}
	}
}
