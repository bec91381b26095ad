/*
 * Kills the player once its warning stays on past inRangeKillDelay; leaving range or any state
 * change resets the timer.
 */
using UnityEngine;

public class EnemyJelly : Enemy {
	[Header("JellyFishVars")]
	[SerializeField] private float inRangeKillDelay;
	private float inRangeTimer;

	protected override void ToggleWarningObjects(bool status) {
		if(warningEnabled == status && status == true) {
			inRangeTimer += Time.deltaTime;
			if(inRangeTimer > inRangeKillDelay) {
				player.Die();
			}
		} else {
			inRangeTimer = 0f;
		}
		base.ToggleWarningObjects(status);
	}
}
