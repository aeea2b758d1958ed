/*
 * Receives three kinds of GUI callbacks: named events with a start flag, button state changes, and
 * UGUI trigger events.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public interface IGuiCallbackReceiver
{
    void OnGuiEvent(string _EventName, bool _bEventStart);
    void OnGuiButtonEvent(CGuiButton _Button, CStateObjects.EState _eState, string _EventIdentifier);
    void OnUGuiEvent(EventTriggerType _EventType, Selectable _Selectable);
}
