using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Per-button settings of a uGUI Selectable: the identifier reported to the logic instead of the
/// object name, and the press sound.
/// </summary>
public class CUGuiButtonData : MonoBehaviour
{
    public string m_ButtonIdentifier = string.Empty;

    // Empty uses CGuiButton.SfxPressDefault, "#NONE#" is silent, as with CGuiButton.
    public string m_SfxPress = string.Empty;

    public static void PlayConfiguredPressSfx(Selectable _Selectable)
    {
        if (CAudioManager.Instance == null)
        {
            return;
        }

        CUGuiButtonData data = _Selectable.GetComponent<CUGuiButtonData>();
        if (data != null && !string.IsNullOrEmpty(data.m_SfxPress))
        {
            if (data.m_SfxPress != "#NONE#")
            {
                CAudioManager.Instance.Play(data.m_SfxPress, PlayType.Once);
            }
        }
        else if (!string.IsNullOrEmpty(CGuiButton.SfxPressDefault))
        {
            CAudioManager.Instance.Play(CGuiButton.SfxPressDefault, PlayType.Once);
        }
    }
}
