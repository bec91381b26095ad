using UnityEngine;

/// <summary>
/// By putting DebugLogging.Log(string), DebugLogging.LogWarning(string), DebugLogging.LogError(string) in your code;
/// You will get a collection of the Debug.Log calls in any of the following forms;
/// Console);  Logs to the console.
/// OnScreen); Display onscreen.
/// </summary>
public class DebugLogging
{
    /// <summary>
    /// Debugtypes: Console, OnScreen
    /// </summary>
    public enum DebugTypes
    {
        None,
        Console,
        OnScreen,
    }

    //The current enabled debug type.
    private DebugTypes DebugType;

    public DebugLogging(DebugTypes debugType)
    {
        DebugType = debugType;
    }
    public void Log(string message)
    {
        switch (DebugType)
        {
            case DebugTypes.OnScreen:
                DebugConsole.Log(message, DebugConsole.LogTypes.Regular);
                break;
            case DebugTypes.Console:
                Debug.Log(message);
                break;
            default:
                break;
        }
    }
    public void LogWarning(string message)
    {
        switch (DebugType)
        {
            case DebugTypes.OnScreen:
                DebugConsole.Log(message, DebugConsole.LogTypes.Warning);
                break;
            case DebugTypes.Console:
                Debug.LogWarning(message);
                break;
            default:
                break;
        }
    }
    public void LogError(string message)
    {
        switch (DebugType)
        {
            case DebugTypes.OnScreen:
                DebugConsole.Log(message, DebugConsole.LogTypes.Error);
                break;
            case DebugTypes.Console:
                Debug.LogError(message);
                break;
            default:
                break;
        }
    }
}
