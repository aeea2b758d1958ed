/*
 * Parses numbers with the invariant culture, so the decimal separator is a period whatever the
 * device locale is.
 */
using System.Globalization;

public class CNumberParser
{
    public static CultureInfo CurrentCulture = CultureInfo.InvariantCulture;
    /// <summary>
    /// No thousands separators: "1,000" fails, while " -1.5e3 " parses to -1500.
    /// </summary>
    public static NumberStyles FloatStyle = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowDecimalPoint | NumberStyles.AllowExponent | NumberStyles.AllowLeadingSign;
    /// <summary>
    /// Integers reject a decimal point, so "3.0" fails.
    /// </summary>
    public static NumberStyles IntegerStyle = NumberStyles.AllowLeadingWhite | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingSign;

    public static bool TryParseFloat(string s, out float val)
    {
        return float.TryParse(s, CNumberParser.FloatStyle, CNumberParser.CurrentCulture, out val);
    }

    public static bool TryParseInt(string s, out int val)
    {
        return int.TryParse(s, CNumberParser.IntegerStyle, CNumberParser.CurrentCulture, out val);
    }
}
