/// <summary>
/// Priority of a group of scene effects; lower groups are cut first on slow devices.
/// </summary>
public enum ScenePrioLevel
{
    Low,
    Normal,
    High
}
