// Stands in for Unity's Font, FontStyle and TextAnchor: a font asset by name (no glyphs).
namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }

    public enum FontStyle { Normal, Bold, Italic, BoldAndItalic }

    public partial class Font : Object
    {
    }
}
