/// <summary>
/// Verbosity of a log line: Info goes to Debug.Log, Warning to Debug.LogWarning, Error to
/// Debug.LogError.
/// </summary>
public enum CDralaviaLogLevel
{
    Info,
    Warning,
    Error
}
