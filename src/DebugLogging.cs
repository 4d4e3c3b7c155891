/*
 * Routes messages by DebugType to Unity's console, to the on-screen DebugConsole, or nowhere. The
 * field is public, so the destination can change between calls. The OnScreen route creates a
 * DebugConsole object if the scene has none.
 */
using UnityEngine;

public class DebugLogging
{

    public enum DebugTypes
    {
        None, Console, OnScreen
    }
    public DebugTypes DebugType;


    public DebugLogging(DebugTypes debugType)
    {
        this.DebugType = debugType;
    }


    /// <summary>
    /// All three methods use the same switch and differ only in severity: regular, warning or
    /// error.
    /// </summary>
    public void Log(string message)
    {
        switch (DebugType)
        {
            case DebugTypes.None:
                break;
            case DebugTypes.Console:
                Debug.Log(message);
                break;
            case DebugTypes.OnScreen:
                DebugConsole.Log(message);
                break;
        }
    }

    public void LogWarning(string message)
    {
        switch (DebugType)
        {
            case DebugTypes.None:
                break;
            case DebugTypes.Console:
                Debug.LogWarning(message);
                break;
            case DebugTypes.OnScreen:
                DebugConsole.LogWarning(message);
                break;
        }
    }

    public void LogError(string message)
    {
        switch (DebugType)
        {
            case DebugTypes.None:
                break;
            case DebugTypes.Console:
                Debug.LogError(message);
                break;
            case DebugTypes.OnScreen:
                DebugConsole.LogError(message);
                break;
        }
    }
}
