/// <summary>
/// Plain container element for a list of GUI elements.
/// </summary>
public class CGuiList : CGuiElement
{
}
