/// <summary>
/// Element placed behind a popup to darken the screen below it.
/// </summary>
public class CGuiScreenDarkener : CGuiElement
{
}
