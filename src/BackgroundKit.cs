/*
 * One background tile: its rectangle size, grid cell, an editor outline and a point-inside test.
 */
using UnityEngine;

public class BackgroundKit : MonoBehaviour
{
    public Rect backgroundRect;
    public Vec2Int location;

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = ColorDefs.DarkGoldenrod;
        Gizmos.DrawWireCube(transform.position.xy() + backgroundRect.position, backgroundRect.size);
    }

    public bool CheckPointInRect(Vector3 position)
    {
        // Shifting by half the size makes a zero-offset rect centred on the transform; a 20×10
        // rect at the origin contains (-9, 4).
        return backgroundRect.Contains(position - this.transform.position + (backgroundRect.size.asVec3(0f) * 0.5f));
    }
}
