// Developer log: passes messages to the engine log in debug builds only.
using UnityEngine;

public static class DevDebug
{
    public static void Log(object message)
    {
        if (Debug.isDebugBuild)
        {
            Debug.Log(message);
        }
    }

    public static void LogError(object message)
    {
        if (Debug.isDebugBuild)
        {
            Debug.LogError(message);
        }
    }

    /// <summary>
    /// An error log addressed to the developer Dralara.
    /// </summary>
    public static void LogErrorDralara(object message)
    {
        if (Debug.isDebugBuild)
        {
            Debug.LogError("[Dralara] " + message);
        }
    }
}
