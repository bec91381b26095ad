/*
 * An enemy that first shows a warning icon near the screen edge, then after dashDelay darts across
 * in a straight line and is recycled some seconds after leaving view. OnEnable takes an icon from
 * WarningIconManager, picks the direction, matches size and speed to the player's target scale and
 * starts in the warning state with the collider off. EntityUpdate moves the icon during the
 * warning, then places the enemy at the screen edge, shows its art and enables the collider; the
 * icon goes back to the manager at that point or in Recycle.
 */
using UnityEngine;

public class ShootingEnemy : Enemy 
{
    private enum shootingstates
	{
        DisplayingWarning,
        Shooting,
        RecycleDelay,
    };

    [SerializeField]
    private GameObject artContainer;

    [SerializeField]
    private float dashDelay;

    private RectTransform myWarningIcon;
    private shootingstates currentState;

    private float currentDelay;

    private Vector2 spawnPos;
    private Vector2 worldSpawnPos;

    private float defaultSwimSpeed;

    private TrailRenderer trailRend;

    private float recycleDelay;
    private Collider2D m_col;

    protected override void Awake()
    {
        base.Awake();

        // Art stays hidden until the dash begins.
        artContainer.SetActive(false);

        defaultSwimSpeed = swimSpeed;
        trailRend = GetComponent<TrailRenderer>();

        m_col = GetComponent<Collider2D>();
    }

    protected override void Recycle()
    {
        if (myWarningIcon)
        {
            WarningIconManager.instance.RecycleIcon(myWarningIcon.gameObject);
            myWarningIcon = null;
        }
        m_col.enabled   = false;
        base.Recycle();
    }

    void OnEnable() {
        currentDelay    = dashDelay;
        myWarningIcon   = WarningIconManager.instance.GetIcon().GetComponent<RectTransform>();

        AudioController.Play("Enemy_Warning");

        // Both branches set (-1,0), so the enemy always travels left.
        int randomXDir = Random.Range(0, 2);
        if (randomXDir == 0) 
		{
            swimDirection.x     = -1;
            swimDirection.y     = 0;
        }
		else if (randomXDir == 1)
		{
            swimDirection.x     = -1;
            swimDirection.y     = 0;
        }
        
        // The icon anchor sits opposite the travel direction, 0.75 of the way to the edge: for
        // (-1,0) it is (0.875,0.5) on the right.
        Vector2 iconPos = -swimDirection * 0.75f;
        iconPos.x       = 0.5f + iconPos.x * 0.5f;
        iconPos.y       = 0.5f + iconPos.y * 0.5f;

        myWarningIcon.anchorMin = iconPos;
        myWarningIcon.anchorMax = iconPos;
        spawnPos      = iconPos;
        spawnPos.x    *= Screen.width;
        spawnPos.y    *= Screen.height;

        worldSpawnPos   = CameraController.instance.GetWorldPos(spawnPos);

        currentState    = shootingstates.DisplayingWarning;
        // The trail width is divided by the old scale and multiplied by the new one, keeping it
        // proportional to size across reuses.
        trailRend.widthMultiplier = trailRend.widthMultiplier / scale.x;
        scale           = player.targetScale;
        swimSpeed       = defaultSwimSpeed * scale.x;
        trailRend.widthMultiplier = trailRend.widthMultiplier * scale.x;

        if (swimDirection.x > 0) 
		{
            transform.rotation  = Quaternion.identity;
            transform.localScale    = scale;
        }
		else 
		{
            // Facing left is a 180 degree turn, and flipping the y scale keeps the sprite upright.
            transform.rotation      = Quaternion.Euler(new Vector3(0, 0, 180));
            scale.y *= -1;
            transform.localScale    = scale;
        }

        recycleDelay = 5;
        m_col.enabled   = false;
    }

    /// <summary>
    /// Always reports no fade condition, leaving removal to the recycle countdown.
    /// </summary>
    public override bool CheckFadeCondition()
    {
        return false;
    }

    public override void EntityUpdate(float dt)
    {
        if (currentState == shootingstates.DisplayingWarning)
        {
            currentDelay -= dt;

            if (currentDelay > 0)
            {
                Vector2 iconPos = worldSpawnPos - player.transform.position.xy();
                iconPos.Normalize();
                iconPos *= 0.75f;
                iconPos.x = 0.5f + iconPos.x * 0.5f;
                iconPos.y = 0.5f + iconPos.y * 0.5f;

                // During the warning the icon sits 0.4 from centre on the travel axis, x 0.9 for
                // leftward travel, while the other axis follows the direction from the player to
                // the spawn point.
                if (swimDirection.x != 0)
                    iconPos.x = 0.5f + 0.4f * -swimDirection.x;
                if (swimDirection.y != 0)
                    iconPos.y = 0.5f + 0.4f * -swimDirection.y;

                myWarningIcon.anchorMin = iconPos;
                myWarningIcon.anchorMax = iconPos;
            }

            // The check is strictly below zero, so a delay landing exactly on 0 waits one more
            // frame.
            if (currentDelay < 0)
            {
                
                Vector2 iconPos = worldSpawnPos - player.transform.position.xy();
                iconPos.Normalize();
                iconPos *= 0.75f;
                iconPos.x = 0.5f + iconPos.x * 0.5f;
                iconPos.y = 0.5f + iconPos.y * 0.5f;

                // At 0.5 the start point is the screen edge itself, x 1 for leftward travel,
                // converted to world space.
                if (swimDirection.x != 0)
                    iconPos.x = 0.5f + 0.5f * -swimDirection.x;
                if (swimDirection.y != 0)
                    iconPos.y = 0.5f + 0.5f * -swimDirection.y;

                Vector2 pointPos = CameraController.instance.GetWorldPos(new Vector2(iconPos.x * Screen.width, iconPos.y * Screen.height));
                Debug.DrawLine(pointPos, pointPos + swimDirection.xy(),ColorDefs.LawnGreen,10);

                location = pointPos;

                currentState    = shootingstates.Shooting;

                artContainer.SetActive(true);

                if (myWarningIcon)
                {
                    WarningIconManager.instance.RecycleIcon(myWarningIcon.gameObject);
                }
                myWarningIcon = null;

                m_col.enabled = true;
            }
        }
        else 
		{
            location += swimDirection * swimSpeed * dt;
            lastPos = location;
            m_transform.position = location;

            // Out of view the state becomes RecycleDelay and the countdown recycles after 5
            // seconds; back in view, movement continues and the countdown is refilled each frame,
            // so it cannot run out there.
            if (!CameraController.instance.CheckPointInCamera(location))
            {
                currentState = shootingstates.RecycleDelay;
            }
            else {
                recycleDelay = 5;
            }

            if (currentState == shootingstates.RecycleDelay)
            {
                recycleDelay -= dt;

                if (recycleDelay < 0)
                {
                    Recycle();
                }
            }
        }
    }
}
