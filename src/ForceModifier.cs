/*
 * Pushes or pulls the player each frame while the player is inside a rectangle centred on this
 * object, in one of six modes chosen by the force type. The tested rectangle is rebuilt from the
 * configured area whenever the component is enabled. Constant modes apply a fixed magnitude, and
 * tapering modes scale it down with squared distance from a reference point.
 */
using UnityEngine;
public class ForceModifier : MonoBehaviour
{
    [SerializeField]
    private ForceType m_type;
    [SerializeField]
    private float forceAmount;
    [SerializeField]
    private Vector2 forceDirection;
    [SerializeField]
    private Rect effectingArea = new Rect();

    private Rect worldSpaceRect = new Rect();

    void OnEnable()
    {
        // Only the configured size is kept; its offset is discarded because the centre is then
        // overwritten with this object's position.
        worldSpaceRect = effectingArea;
        worldSpaceRect.center = transform.position.xy();
    }

    void Update()
    {
        Vector2 pos = Player.instance.transform.position.xy();
        if (worldSpaceRect.Contains(pos))
        {
            switch (m_type)
            {
                case ForceType.AttractConstant:
                    {
                        Vector2 dist = worldSpaceRect.center - pos;
                        dist.Normalize();
                        Player.instance.AddExternalForces(dist * forceAmount);
                    }
                    break;
                case ForceType.AttractTapering:
                    {
                        Vector2 dist = worldSpaceRect.center - pos;
                        // The denominator is the squared half-diagonal, so taper is 1 at the
                        // centre and reaches 0 only at the corners; with size (4,2) it is 5, and a
                        // player 2 units out gets 1-4/5=0.2.
                        float taper = 1-dist.sqrMagnitude / (worldSpaceRect.size * 0.5f).sqrMagnitude;
                        dist.Normalize();
                        Player.instance.AddExternalForces(dist * forceAmount * taper);
                    }
                    break;
                case ForceType.DirectionalConstant:
                    {
                        Player.instance.AddExternalForces(forceDirection * forceAmount);
                    }
                    break;
                case ForceType.DirectionalTapering:
                    {
                        // The reference point sits half of the direction-scaled rect size back
                        // from the centre, on the upwind side; taper is measured from there
                        // against the full scaled length.
                        Vector2 center = worldSpaceRect.center - IcyUtils.ScaleVec(forceDirection, worldSpaceRect.size) * 0.5f;
                        Vector2 dist = center - pos;
                        float taper = 1 - dist.sqrMagnitude / IcyUtils.ScaleVec(forceDirection, worldSpaceRect.size).sqrMagnitude;
                        Player.instance.AddExternalForces(forceDirection * forceAmount * taper);
                    }
                    break;
                case ForceType.RepelConstant:
                    {
                        Vector2 dist = pos - worldSpaceRect.center;
                        dist.Normalize();
                        Player.instance.AddExternalForces(dist * forceAmount);
                    }
                    break;
                case ForceType.RepelTapering:
                    {
                        Vector2 dist = pos - worldSpaceRect.center;
                        float taper = 1 - dist.sqrMagnitude / (worldSpaceRect.size * 0.5f).sqrMagnitude;
                        dist.Normalize();
                        Player.instance.AddExternalForces(dist * forceAmount * taper);
                    }
                    break;
            }
        }
    }

    void OnDrawGizmos()
    {
        Gizmos.color        = ColorDefs.Burlywood;
        Gizmos.DrawWireCube(transform.position.xy() + effectingArea.position, effectingArea.size);
        // The first box is the configured area offset by this object; the second is the rect
        // actually tested, which stays zero-sized until OnEnable runs.
        Gizmos.DrawWireCube(worldSpaceRect.center, worldSpaceRect.size);
    }
}
