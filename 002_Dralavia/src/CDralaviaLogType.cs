/// <summary>
/// Category a log line is written under; it prefixes the line.
/// </summary>
public enum CDralaviaLogType
{
    LOGIC,
    Comp,
    HD,
    Vsl,
    Editor,
    eEditor = Editor,
    CDralaviaLogType_Warning
}
