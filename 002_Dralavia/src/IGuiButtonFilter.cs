/*
 * Decides whether a given button may move into a target state.
 */
using UnityEngine;

public interface IGuiButtonFilter
{
    bool ButtonAllowed(CGuiButton _Button, CStateObjects.EState _TargetState);
}
