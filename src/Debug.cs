using System;

/// <summary>
/// The game's log: hands every message on to the engine's Debug. Being global, it is the Debug
/// that files with a file-level "using UnityEngine;" reach.
/// </summary>
public static class Debug
{
    public static void Log(object message)
    {
        UnityEngine.Debug.Log(message);
    }

    public static void LogWarning(object message)
    {
        UnityEngine.Debug.LogWarning(message);
    }

    public static void LogError(object message)
    {
        UnityEngine.Debug.LogError(message);
    }

    public static void LogException(Exception exception)
    {
        UnityEngine.Debug.LogException(exception);
    }
}
