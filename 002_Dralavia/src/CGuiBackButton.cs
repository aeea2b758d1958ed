/// <summary>
/// Button that is also released by the back key (CInputManager.IsBackKeyReleased).
/// </summary>
public class CGuiBackButton : CGuiButton
{
    public override void ScreenUpdate()
    {
        base.ScreenUpdate();

        if (Enabled && CInputManager.IsBackKeyReleased())
        {
            OnGuiButtonEvent(this, CStateObjects.EState.STATE_OVER, EventIdentifier);
        }
    }
}
