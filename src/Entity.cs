/*
 * Base for objects ticked by EntityManager: it registers in Awake, Restart returns it to its Awake
 * position, and OnDestroy unregisters it; subclasses override EntityUpdate.
 */
using UnityEngine;

public class Entity : MonoBehaviour
{
    protected Vector3 startPos;
    protected Transform m_transform;

    protected virtual void Awake()
    {
        m_transform = transform;
        startPos = m_transform.position;
        EntityManager.AddEntity(this);
    }

    public virtual void Restart()
    {
        m_transform.position = startPos;
    }

    protected virtual void OnDestroy()
    {
        EntityManager.RemoveEntity(this);
    }

    public virtual void EntityUpdate(float dt) { }
}
