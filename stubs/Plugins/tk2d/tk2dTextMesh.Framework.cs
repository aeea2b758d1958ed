// Stands in for tk2dTextMesh.text (set by CGuiTextComponent); the stand-in keeps the string and
// draws nothing.
public partial class tk2dTextMesh
{
    public string text { get; set; }
}
