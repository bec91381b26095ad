/*
 * A level object that moves by an animation curve along movementDirection and spins about z on
 * each update, then lets the base class run its fade. It puts itself on the Obstacle layer and
 * uses a kinematic 2D rigidbody with full kinematic contacts.
 */
using UnityEngine;

public class Obstacle : LevelBasedObject
{
    [SerializeField] private float rotationSpeed;

    [SerializeField] private Vector3 movementDirection = Vector3.up;
    [SerializeField] private AnimationCurve movementCurve;
    private Vector3 startLocal;

    private float timer = 0;

    Rigidbody2D m_rigidbody;

    protected override void Awake()
    {
        // This is set before base.Awake, which records the layer that Restart restores, so
        // Obstacle becomes that default.
        gameObject.layer = LayerMask.NameToLayer("Obstacle");

        base.Awake();

        startLocal = transform.localPosition;

        m_rigidbody = GetComponent<Rigidbody2D>();
        if (m_rigidbody == null) m_rigidbody = gameObject.AddComponent<Rigidbody2D>();

        m_rigidbody.bodyType = RigidbodyType2D.Kinematic;
        m_rigidbody.useFullKinematicContacts = true;
    }

    private void OnEnable()
    {
        transform.localPosition = startLocal;
        startPos = transform.position;
    }

    public override void Restart()
    {
        base.Restart();
        transform.localPosition = startLocal;
        startPos = transform.position;
    }

    public override void EntityUpdate(float dt)
    {
        timer += dt;

        if (movementDirection.x != 0 || movementDirection.y != 0)
        {
            // The offset is movementDirection times the curve value at the elapsed time; a
            // direction of (0,2,0) with a value of 0.5 puts the object 1 unit up.
            transform.localPosition = startLocal + movementDirection * movementCurve.Evaluate(timer);
        }

        if (rotationSpeed != 0)
        {
            transform.Rotate(0f, 0f, rotationSpeed * dt);
        }

        base.EntityUpdate(dt); // fade ending
    }
}
