/*
 * Chases the player at a fixed speed while the player is alive, too small to eat it, inside the
 * detection radius and the fish is not fading. Otherwise the fish wanders, checks despawn and
 * bounces off walls.
 */
using UnityEngine;

public class ChasingEnemy : Enemy {
    [SerializeField] private float chaseSpeed;

    private RaycastHit2D info;
    [SerializeField] private float rotationSpeed = 0f;

    protected override void Awake() {
        overridden = true;

        base.Awake();
    }

    public override void EntityUpdate(float dt) {
        // Nothing moves while the player is dead; only the base update runs.
        if(player.currentState != Player.PlayerStates.Dead) {
            if(LevelRequirement > player.level && Vector3.SqrMagnitude(m_transform.position - player.transform.position) < playerDetectionRadius * playerDetectionRadius && fading == false)  {
                ChasePlayer(dt);
                UpdateAnimations();
                lastPos = location;

                transform.position = location;
                rotationObj.eulerAngles = rotation;
            }
            else {
                Wander(dt);
                UpdateRotation(true);
                UpdateAnimations();
                lastPos = transform.position;
                CheckDespawn();
				HandleWallHit(dt);
                
                transform.position = location;
                rotationObj.eulerAngles = rotation;
            }
        }

        base.EntityUpdate(dt);
    }

    private void ChasePlayer(float dt) {
        location = Vector3.MoveTowards(transform.position, player.transform.position, chaseSpeed * dt);
        UpdateRotation(true);
        // Resetting startPos and the wander timer makes wandering resume from the current spot
        // once the chase ends.
        startPos = transform.position;
        timer = 0f;
        timerDir = 1;
    }
}
