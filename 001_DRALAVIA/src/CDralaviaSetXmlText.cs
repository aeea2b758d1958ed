/*
 * Once at start, fills the sibling UI Text with the localized string for m_textID; without a Text
 * component it does nothing.
 */
using UnityEngine;
using UnityEngine.UI;

public class CDralaviaSetXmlText : MonoBehaviour
{
    public int         m_textID    = 0;
    private Text    m_text      = null;

    // Use this for initialization
    void Start ()
    {
        m_text = GetComponent<Text>();
        if (m_text)
        {
            m_text.text = CDralaviaLocaManager.GetInstance().Get(m_textID);
        }
    }
}
