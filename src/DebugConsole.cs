using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// This is an example script for creating an on-screen debug console in a Unity game.
/// </summary>
public class DebugConsole : MonoBehaviour
{
    /// <summary>
    /// Types of information that can be logged.
    /// </summary>
    public enum LogTypes
    {
        Regular,
        Warning,
        Error,
    }

    private const float PaddingX = 10f;
    private const float PaddingY = 10f;
    private const float SpacingY = 0f;

    /// <summary>
    /// Represents a single message logged.
    /// </summary>
    public class DebugLogEntry
    {
        public string message;
        public LogTypes logType;

        public DebugLogEntry(string _message, LogTypes _logType)
        {
            message = _message;
            logType = _logType;
        }
    }

    /// <summary>
    /// All messages logged. Sorted from oldest to newest.
    /// </summary>
    List<DebugLogEntry> m_entries = new List<DebugLogEntry>();

    /// <summary>
    /// Where to draw the log on screen.
    /// </summary>
    Rect m_rect;

    int m_maxCount;

    float m_lineHeight;

    /// <summary>
    /// The singleton instance of DebugConsole. You should not need to use this.
    /// </summary>
    static DebugConsole s_instance;
    static DebugConsole instance
    {
        get
        {
            EnsureInstance();
            return s_instance;
        }
    }

    public static void EnsureInstance()
    {
        if (s_instance == null)
        {
            s_instance = FindObjectOfType(typeof(DebugConsole)) as DebugConsole;
            if (s_instance == null)
            {
                GameObject c = new GameObject();
                c.name = "DebugConsole";
                c.AddComponent<DebugConsole>();
            }
        }
    }

    void Prune()
    {
        if (m_entries.Count > m_maxCount)
        {
            m_entries.RemoveRange(0, m_entries.Count - m_maxCount);
        }
    }

    void ClearEntries()
    {
        m_entries.Clear();
    }

    void AddEntry(DebugLogEntry entry)
    {
        if (entry.message.Contains("\n"))
        {
            var messages = entry.message.Split(new char[] { '\n' });
            for (int i = 0; i < messages.Length; i++)
            {
                var messageEntry = new DebugLogEntry(messages[i], entry.logType);
                m_entries.Add(messageEntry);
            }
        }
        else
        {
            m_entries.Add(entry);
        }
    }

    static void Log(DebugLogEntry entry)
    {
        instance.AddEntry(entry);
    }

    /// <summary>
    /// Log a message to the console.
    /// </summary>
    public static void Log(string message, LogTypes logType = LogTypes.Regular)
    {
        Log(new DebugLogEntry(message, logType));
    }

    /// <summary>
    /// Log a warning to the console.
    /// </summary>
    public static void LogWarning(string message)
    {
        Log(message, LogTypes.Warning);
    }

    /// <summary>
    /// Log an error to the console.
    /// </summary>
    public static void LogError(string message)
    {
        Log(message, LogTypes.Error);
    }

    public static void Clear()
    {
        instance.ClearEntries();
    }

    public static void DontDestroyOnLoad()
    {
        GameObject.DontDestroyOnLoad(instance.gameObject);
    }

    void Awake()
    {
        m_rect = new Rect(PaddingX, PaddingY, Screen.width - (PaddingX * 2), Screen.height - (PaddingY * 2));
        if (s_instance != null)
        {
            Destroy(this);
        }
        else
        {
            s_instance = this;   
        }
    }

    void OnGUI()
    {
        if (m_entries.Count == 0)
        {
            return;
        }

        if (m_lineHeight == 0f)
        {
            m_lineHeight = GUI.skin.label.CalcHeight(new GUIContent(m_entries[0].message), m_rect.width);
        }

        if (m_maxCount == 0)
        {
            m_maxCount = (int)((Screen.height - PaddingY * 2) / m_lineHeight);
        }

        Prune();

        m_rect.y = PaddingY;

        for (int i = 0; i < m_entries.Count; ++i)
        {
            DebugLogEntry entry = m_entries[i];

            switch (entry.logType)
            {
                case LogTypes.Regular:
                    GUI.color = Color.white;
                    break;
                case LogTypes.Warning:
                    GUI.color = Color.yellow;
                    break;
                case LogTypes.Error:
                    GUI.color = Color.red;
                    break;
            }

            GUI.Label(m_rect, entry.message);

            m_rect.y += m_lineHeight;
        }
    }
}
