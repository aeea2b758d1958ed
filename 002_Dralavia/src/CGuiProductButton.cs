/// <summary>
/// Button for a shop product; it behaves as a CGuiButton.
/// </summary>
public class CGuiProductButton : CGuiButton
{
}
