using Dralavia.VSL;

/// <summary>
/// A link from an output contact of one node to an input contact of another.
/// </summary>
public class CNodeLink
{
    /// <summary>
    /// The output contact the link starts at.
    /// </summary>
    public CNodeContact StartContact { get; set; }

    /// <summary>
    /// The input contact the link ends at.
    /// </summary>
    public CNodeContact EndContact { get; set; }
}
