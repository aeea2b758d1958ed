/// <summary>
/// Listener for the selection changes of a button in a CGuiButtonGroup.
/// </summary>
public abstract class CGuiButtonGroupCallback
{
    public abstract void OnSelection(CGuiButton _Button, bool _bSelected);
}
