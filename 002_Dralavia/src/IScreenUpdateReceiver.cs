/// <summary>
/// Gets the per-frame ScreenUpdate of the CGuiElement it is assigned to.
/// </summary>
public interface IScreenUpdateReceiver
{
    void ScreenUpdate();
}
