/*
 * Lets the Escape key press this object's Button by invoking its onClick, but only while the
 * button is interactable and after a short cooldown since the object was enabled. When
 * willWorkDuringFTUE is false, it also ignores Escape while the FTUE manager's Panel is visible.
 */
using UnityEngine;
using UnityEngine.UI;

public class BackButton : MonoBehaviour
{
    private Button button;
    private float onEnableTime;

    public bool willWorkDuringFTUE;
    private Panel ftuePanel;

    public float cooldownDuration = 0.25f;
    private void Awake()
    {
        button = GetComponent<Button>();
        if(button == null)
        {
            // Disabling the component stops Update from running, so the missing button is never
            // dereferenced.
            enabled = false;
        }
    }

    private void OnEnable()
    {
        onEnableTime = Time.time;

        if(!willWorkDuringFTUE)
        {
            // ftuePanel is only fetched here, so the else branch of Update depends on OnEnable
            // having run with this flag false.
            ftuePanel = FTUEManager.instance.GetComponent<Panel>();
        }
    }
    void Update()
    {
        if (willWorkDuringFTUE)
        {
            if (button.interactable)
            {
                if (Input.GetKeyUp(KeyCode.Escape))
                {
                    // With the default 0.25 and onEnableTime 10.0, Escape released at 10.2 is
                    // ignored and at 10.3 invokes the button.
                    if (Time.time > onEnableTime + cooldownDuration)
                    {
                        button.onClick.Invoke();
                    }
                }
            }
        }
        else
        {
            if (!ftuePanel.IsVisible())
            {
                if (button.interactable)
                {
                    if (Input.GetKeyUp(KeyCode.Escape))
                    {
                        if(Time.time > onEnableTime + cooldownDuration)
                        {
                            button.onClick.Invoke();
                        }
                    }
                }
            }
        }
    }
}
