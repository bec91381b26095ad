/*
 * On-screen frame rate counter drawn with immediate-mode GUI. Every fpsUpdateInterval seconds of
 * real time, Update recomputes two figures: the rate since the last refresh and the average since
 * Start. OnGUI draws both as a two-line yellow label over a black shadow. Only the first instance
 * survives, because later ones destroy their own object, and Toggle switches the component on and
 * off.
 */
using UnityEngine;

public class Framerate : MonoBehaviour
{
    private float m_fpsRecent;
    private float m_startTimeRecent;
    private int m_startFrameCountRecent;

    private float m_fpsOverall;
    private float m_startTimeOverall;
    private float m_startFrameCountOverall;

    private string m_labelStr;
    private GUIStyle m_fpsLabelStyle;
    private Rect m_rectMain;
    private Rect m_rectShadow;
     
    [SerializeField]
    private float fpsUpdateInterval = 0.5f;

    public static Framerate Instance;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else
        {
            GameObject.Destroy(gameObject);
        }
    }

    public void Toggle()
    {
        enabled = !enabled;
    }

    private void Start()
    {
        // Real time since startup is used so the readings ignore the time scale.
        m_startTimeOverall = m_startTimeRecent = Time.realtimeSinceStartup;
        m_startFrameCountOverall = m_startFrameCountRecent = Time.frameCount;

        m_rectMain = new Rect(Screen.width * 0.08f, 0.0f, 64.0f, 64.0f);
        m_rectShadow = m_rectMain;
        // The shadow label sits 2 pixels left of and 2 pixels below the main label.
        m_rectShadow.x -= 2.0f;
        m_rectShadow.y += 2.0f;
        m_labelStr = string.Empty;
    }

    private void Update()
    {
        float currTimeRealtimeSinceStart = Time.realtimeSinceStartup;
        float deltaTime = currTimeRealtimeSinceStart - m_startTimeRecent;
        if (deltaTime > fpsUpdateInterval)
        {
            int currFrameCount = Time.frameCount;
            // For example, 31 frames over 0.52 seconds gives about 59.6. The overall figure
            // divides all frames since Start by all time since Start.
            m_fpsRecent = (currFrameCount - m_startFrameCountRecent) / deltaTime;
            m_fpsOverall = (currFrameCount - m_startFrameCountOverall) / (currTimeRealtimeSinceStart - m_startTimeOverall);

            // Only the recent window restarts; the overall start stays fixed.
            m_startTimeRecent = currTimeRealtimeSinceStart;
            m_startFrameCountRecent = currFrameCount;

            m_labelStr = string.Format(FORMAT, m_fpsRecent, m_fpsOverall);
        }
    }

    private void OnGUI()
    {
        // The style is built lazily here because GUI.skin is usable only inside OnGUI.
        if (m_fpsLabelStyle == null)
        {
            m_fpsLabelStyle = new GUIStyle(GUI.skin.label);
            m_fpsLabelStyle.fontSize = 20;
        }

        GUI.color = new Color(0.0f, 0.0f, 0.0f, 1.0f);
        GUI.Label(m_rectShadow, m_labelStr, m_fpsLabelStyle);

        GUI.color = Color.yellow;
        GUI.Label(m_rectMain, m_labelStr, m_fpsLabelStyle);
    }

    /// <summary>
    /// One decimal place each, with the recent rate on the first line and the overall rate on the
    /// second.
    /// </summary>
    private const string FORMAT = "{0:F1}\n{1:F1}";
}
