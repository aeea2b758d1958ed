/*
 * Every public method here passes a level and a prefix to Write, which joins them with the message
 * and hands the line to the matching UnityEngine.Debug call. Log and LogInfo take the same path,
 * and the overloads that take a CDralaviaLogType only add the bracketed prefix from Prefix.
 */
using UnityEngine;

/// <summary>
/// Logging front end over UnityEngine.Debug. Lines may come from any thread (logic finalizers, save
/// workers), so writing is serialised.
/// </summary>
public class CDralaviaDebug
{
    private static readonly object s_Lock = new object();

    public static void Log(object _Message)
    {
        Write(CDralaviaLogLevel.Info, "", _Message);
    }

    public static void Log(object _Message, CDralaviaLogType _Type)
    {
        Write(CDralaviaLogLevel.Info, Prefix(_Type), _Message);
    }

    public static void Log(object _Message, CDralaviaLogType _Type, CDralaviaLogLevel _Level)
    {
        Write(_Level, Prefix(_Type), _Message);
    }

    public static void LogInfo(object _Message)
    {
        Write(CDralaviaLogLevel.Info, "", _Message);
    }

    public static void LogWarning(object _Message)
    {
        Write(CDralaviaLogLevel.Warning, "", _Message);
    }

    public static void LogWarning(object _Message, CDralaviaLogType _Type)
    {
        Write(CDralaviaLogLevel.Warning, Prefix(_Type), _Message);
    }

    public static void LogError(object _Message)
    {
        Write(CDralaviaLogLevel.Error, "", _Message);
    }

    public static void LogError(object _Message, CDralaviaLogType _Type)
    {
        Write(CDralaviaLogLevel.Error, Prefix(_Type), _Message);
    }

    /// <summary>
    /// The condition is always evaluated; a false one is logged as an error.
    /// </summary>
    public static void Assert(bool _bCondition, string _Message)
    {
        if (!_bCondition)
        {
            // A failed assert is reported at Error level with an "ASSERT: " marker and no type
            // prefix; nothing is thrown, so execution goes on.
            Write(CDralaviaLogLevel.Error, "", "ASSERT: " + _Message);
        }
    }

    private static string Prefix(CDralaviaLogType _Type)
    {
        // The log type's name in square brackets plus a space, so the message text follows the "]
        // ".
        return "[" + _Type + "] ";
    }

    private static void Write(CDralaviaLogLevel _Level, string _Prefix, object _Message)
    {
        // The line is built before the lock is taken; a null message adds nothing, which leaves
        // only the prefix.
        string line = _Prefix + _Message;
        lock (s_Lock)
        {
            if (_Level == CDralaviaLogLevel.Error)
            {
                Debug.LogError(line);
            }
            else if (_Level == CDralaviaLogLevel.Warning)
            {
                Debug.LogWarning(line);
            }
            else
            {
                // Any level other than Error or Warning, Info included, goes to Debug.Log.
                Debug.Log(line);
            }
        }
    }
}
