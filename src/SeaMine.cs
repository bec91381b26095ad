/*
 * A mine that kills the player when eaten, plays its explosion and returns to the object pool; it
 * does no setup or per-frame work.
 */
using UnityEngine;

public class SeaMine : Enemy {
    public GameObject explosionPFX;

    public override void OnKilled(bool _doublePoints = false) {
        Player.instance.Die();

        PFXPool.instance.PlayPFX(explosionPFX, transform.position, null);
        Recycle();
    }

    protected override void Awake() {
    }

    protected override void Recycle() {
        ObjectPool.Recycle(this.gameObject);
    }

    public override void EntityUpdate(float dt) {
    }
}
