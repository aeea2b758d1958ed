/*
 * Hides the text element when enabled and sets its text to the watermark string, a space, and the
 * current language's two-letter code.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.UI;

public class CDralaviaCheats : MonoBehaviour
{
    public Text m_uskText;
    public string m_waterMarkText;
    string m_lang;

    CameraController m_cameraController;




    void OnEnable()
    {
        m_lang = DRALAVIA.CLanguageManager.Instance.twoLetterCode;
        m_uskText.gameObject.SetActive(false);
        m_uskText.text = m_waterMarkText + " " + m_lang;
    }


}
