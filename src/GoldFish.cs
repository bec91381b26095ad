/*
 * A coin fish that flees: it drifts with damped velocity and, when the player is inside
 * fleeDistance and the fish isn't touching an obstacle, it speeds up straight away from the
 * player. It never fades and gives no experience, and when eaten it adds coins on top of the base
 * score. It goes back to its spawner's object pool instead of the enemy pool.
 */
using UnityEngine;

public class GoldFish : Enemy {
    [SerializeField] private float fleeDistance;
    private Vector3 diffVec;
    private new Vector3 currentPosition = new Vector3();
    private Vector3 pos;
    private Vector3 velocity;
    [SerializeField] private int coinsForEating;
    private new Collider2D collider;

    public override int ExperienceForEating {
        get {
            return 0;
        }
    }

    protected override void Awake() {
        // Squared once here so the per-frame check can compare squared distances; a serialized 3
        // becomes 9.
        fleeDistance = fleeDistance * fleeDistance;
        overridden = true;

        base.Awake();
    }

    private void Start() {
        player = Player.instance;
    }

    private void OnEnable() {
        pos = m_transform.position;
        location = pos;
        trail.Clear();
    }

    protected override void OnDestroy() {
        base.OnDestroy();
    }

    public override bool CheckFadeCondition() {
        return false;
    }

    public override void EntityUpdate(float dt) {
        if(faded == false) {
            // Damping by 0.98 each frame lets the fish coast to a stop once it is out of flee
            // range.
            velocity *= 0.98f;
            pos += velocity * Time.deltaTime;

            if(m_rigidbody.IsTouchingLayers(1 << LayerMask.NameToLayer("Obstacle")) == false) {
                diffVec = m_transform.position - player.transform.position;
                diffVec.z = 0f;
                if(Vector3.SqrMagnitude(diffVec) < fleeDistance) {
                    // diffVec isn't normalized, so the target speed grows with distance from the
                    // player; each frame's change is capped at swimSpeed per second.
                    velocity = Vector3.MoveTowards(velocity, diffVec * swimSpeed, swimSpeed * Time.deltaTime);
                }
            }
            
            location = pos;
            UpdateRotation(false);
            lastPos = location;

            m_transform.position = pos;
            m_transform.eulerAngles = rotation; 
        }

        base.EntityUpdate(dt);
    }

    void FixedUpdate() {
    }

    private void OnCollisionEnter2D(Collision2D col) {
        if(col.collider.CompareTag("Obstacle")) {
            // Bounces off the wall: the new velocity points along the contact normal at half the
            // old speed.
            velocity = col.contacts[0].normal * velocity.magnitude * 0.5f;
        }
    }

    private void OnCollisionStay2D(Collision2D col) {
        if(col.collider.CompareTag("Obstacle")) {
            velocity = col.contacts[0].normal * velocity.magnitude * 0.5f;
        }
    }

    public override void Restart() {
        Recycle();
    }

    protected override void Recycle() {
        if(mySpawner != null) {
            (mySpawner as GoldFishSpawner).Recycle();
        }
    }

    public override void OnKilled(bool _shouldReceiveDoublePoints = false) {
        base.OnKilled(_shouldReceiveDoublePoints);

        Inventory.Currencies.Add(Inventory.CurrencyTypes.Coins, coinsForEating, false);
    }
}
