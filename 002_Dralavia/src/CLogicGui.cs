using System.Collections.Generic;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Logic holding tk2d GUI screens (CGuiScreen), the counterpart of CLogicUGui. It runs its screens
/// in OnUpdate and receives the events of their elements.
/// </summary>
public class CLogicGui : CLogic, IGuiCallbackReceiver
{
    private List<CGuiScreen> m_GuiScreens = new List<CGuiScreen>();

    public void AddScreen(CGuiScreen _GuiScreen)
    {
        m_GuiScreens.Add(_GuiScreen);
        _GuiScreen.ParentLogic = this;
    }

    public override void OnUpdate()
    {
        base.OnUpdate();

        // Destroyed screens are dropped.
        m_GuiScreens.RemoveAll(screen => screen == null);
        foreach (CGuiScreen screen in m_GuiScreens.ToArray())
        {
            screen.ScreenUpdate();
        }
    }

    public virtual void OnGuiEvent(string _EventName, bool _bEventStart)
    {
    }

    public virtual void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier)
    {
    }

    public virtual void OnUGuiEvent(EventTriggerType _EventType, Selectable _Selectable)
    {
    }

    public List<CGuiScreen> GuiScreens
    {
        get { return m_GuiScreens; }
    }
}
