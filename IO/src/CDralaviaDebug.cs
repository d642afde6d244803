using UnityEngine;

/// <summary>
/// Logs through UnityEngine.Debug. Callable from any thread: the calls are serialized by a lock.
/// </summary>
public static class CDralaviaDebug
{
    private static readonly object s_Lock = new object();

    public static void Log(string _Message)
    {
        lock (s_Lock)
        {
            Debug.Log(_Message);
        }
    }

    public static void Log(string _Message, CDralaviaLogType _Type)
    {
        Log(Tag(_Type) + _Message);
    }

    public static void LogWarning(string _Message)
    {
        lock (s_Lock)
        {
            Debug.LogWarning(_Message);
        }
    }

    public static void LogWarning(string _Message, CDralaviaLogType _Type)
    {
        LogWarning(Tag(_Type) + _Message);
    }

    public static void LogError(string _Message)
    {
        lock (s_Lock)
        {
            Debug.LogError(_Message);
        }
    }

    public static void LogError(string _Message, CDralaviaLogType _Type)
    {
        LogError(Tag(_Type) + _Message);
    }

    /// <summary>
    /// A false condition logs an error; it never throws, so the caller goes on.
    /// </summary>
    public static void Assert(bool _Condition, string _Message)
    {
        if (!_Condition)
            LogError("Assertion failed: " + _Message);
    }

    private static string Tag(CDralaviaLogType _Type)
    {
        return "[" + _Type.ToString() + "] ";
    }
}
