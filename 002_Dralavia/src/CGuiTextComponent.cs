using UnityEngine;

/// <summary>
/// Text of a GUI element. A LocaId sets the text from CDralaviaLocaManager; the text is handed to a
/// tk2dTextMesh on the same object when there is one.
/// </summary>
public class CGuiTextComponent : MonoBehaviour
{
    [SerializeField]
    private int m_LocaId = 0;

    private string m_Text = string.Empty;

    public int LocaId
    {
        get { return m_LocaId; }
        set
        {
            m_LocaId = value;
            Text = CDralaviaLocaManager.GetInstance().Get(m_LocaId);
        }
    }

    public string Text
    {
        get { return m_Text; }
        set
        {
            m_Text = value;
            tk2dTextMesh textMesh = GetComponent<tk2dTextMesh>();
            if (textMesh != null)
            {
                textMesh.text = m_Text;
            }
        }
    }
}
