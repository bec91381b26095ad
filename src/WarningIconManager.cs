/*
 * Pools warning icons in a RecycleStack. The icon registered through Init is both the first pooled
 * item and the template for new icons, which are parented where it sits. Init must run before
 * GetIcon.
 */
using UnityEngine;

public class WarningIconManager : MonoBehaviour
{
    public static WarningIconManager instance = null;

    Transform iconParent;
    GameObject defaultIcon;

    RecycleStack warningIcons = new RecycleStack();

    private void Awake()
    {
        instance = this;
    }

    public void RecycleIcon(GameObject icon)
    {
        warningIcons.Recycle(icon);
    }

    public void Init(GameObject _defaultIcon)
    {
        defaultIcon = _defaultIcon;
        iconParent = _defaultIcon.transform.parent;
        warningIcons.Recycle(defaultIcon);
    }

    public GameObject GetIcon()
    {
        return warningIcons.RetrieveOrCreate(defaultIcon, iconParent, false);
    }        
}
