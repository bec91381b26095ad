/*
 * Drives a fish through a state machine: wander, track the player, pause, speed up along a fixed
 * direction, then slow to a stop and wander again. A charge starts only when the player's level is
 * below this fish's requirement and the player is inside the detection radius. Each state updates
 * location and rotation, which are then pushed to the transform before the base update runs.
 */
using UnityEngine;

public class ChargingEnemy : Enemy 
{
	[Header("ChargingEnemySpecificVars")]
	[SerializeField] private float followPlayerTime;
	[SerializeField] private float chargeDelay;
	[SerializeField] private float chargeSpeed;
	[SerializeField] private float accelerationSpeed;
	[SerializeField] private float decelerationSpeed;

	private float currentChargeTimer;

	private Vector3 playerDiffVec;
	private Vector3 chargeDir;
	private ChargingEnemyStates currentState;
	private Vector3 velocity;
	private Vector3 lastVel;

    protected override void Awake() {
        // Setting overridden before base Awake stops the base EntityUpdate from running its own
        // wander logic.
        overridden = true;

        base.Awake();
    }

	public override void EntityUpdate(float dt) {
		playerDiffVec = player.transform.position - m_transform.position;

		switch(currentState) {
			case ChargingEnemyStates.Wandering:
				Wander(dt);
				UpdateRotation(true);
				UpdateAnimations();
				HandleWallHit(dt);

				if(LevelRequirement > player.Level && playerDiffVec.sqrMagnitude < playerDetectionRadius * playerDetectionRadius) {
					currentState = ChargingEnemyStates.FollowPlayer;
					currentChargeTimer = followPlayerTime;
					ToggleWarningObjects(true);
					chargeDir = playerDiffVec.normalized;

					UpdateRotation(chargeDir);
				}
			break;
			case ChargingEnemyStates.FollowPlayer:
				if(currentChargeTimer > 0f) {
					currentChargeTimer -= Time.deltaTime;
					UpdateRotation(playerDiffVec.normalized);
				} else {
					currentChargeTimer = chargeDelay;
					// The direction is taken when tracking ends, so the charge heads to where the
					// player was then, not where they move during the delay.
					chargeDir = playerDiffVec.normalized;
					currentState = ChargingEnemyStates.ChargeDelay;
				}
			break;
			case ChargingEnemyStates.ChargeDelay:
				if(currentChargeTimer > 0f) {
					currentChargeTimer -= Time.deltaTime;
				} else {
					currentState = ChargingEnemyStates.ChargeSpeedIncrease;
				}
			break;
			case ChargingEnemyStates.ChargeSpeedIncrease:
				lastVel = velocity;
				velocity = Vector3.MoveTowards(velocity, chargeDir * chargeSpeed, accelerationSpeed * dt);
				// Acceleration ends once MoveTowards no longer changes velocity, which happens
				// when the target charge speed is reached.
				if((lastVel - velocity).sqrMagnitude <= 0f) {
					currentState = ChargingEnemyStates.ChargeSpeedDecrease;
				}
				location += velocity * dt;
				// Moving startPos along keeps Wander from pulling the fish back to where it began
				// wandering.
				startPos = location;
			break;
			case ChargingEnemyStates.ChargeSpeedDecrease:
				velocity = Vector3.MoveTowards(velocity, Vector3.zero, decelerationSpeed * dt);
				if(velocity.sqrMagnitude <= 0f) {
					currentState = ChargingEnemyStates.Wandering;
					ToggleWarningObjects(false);
				}
				location += velocity * dt;
				// Zeroing timer makes the next wander cycle start from the stop point.
				timer = 0f;
				startPos = location;
			break;
		}

		lastPos = location;

		m_transform.position = location;
		m_transform.eulerAngles = rotation; 
		base.EntityUpdate(dt);
	}

	public override void Restart() {
		currentState = ChargingEnemyStates.Wandering;
		velocity = Vector3.zero;

		base.Restart();
	}
}
