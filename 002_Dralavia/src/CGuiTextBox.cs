using UnityEngine;

/// <summary>
/// Text element: a tk2dTextMesh with the CGuiTextComponent its Text goes through. Both are added on
/// Awake, so Text can be set right after AddComponent.
/// </summary>
public class CGuiTextBox : CGuiElement
{
    public tk2dTextMesh m_TextMesh;

    private void Awake()
    {
        m_TextMesh = GetComponent<tk2dTextMesh>();
        if (m_TextMesh == null)
        {
            m_TextMesh = gameObject.AddComponent<tk2dTextMesh>();
        }
        CGuiCreator.CreateTextComponent(gameObject);
    }
}
