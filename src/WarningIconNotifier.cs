/*
 * At Start, registers its own object as the warning icon template.
 */
using UnityEngine;

public class WarningIconNotifier : MonoBehaviour
{
    public RectTransform rectTrans;
    public RectTransform arrowPivot;

    private void Start()
    {      
        WarningIconManager.instance.Init(gameObject);
    }
}
