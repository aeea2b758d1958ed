/*
 * Aligns two watermark texts. RefreshMark sets each active text to lower centre while the game
 * manager's m_goToMap flag is set, and to lower left otherwise. Nothing changes when the game
 * manager or either text is missing, and inactive texts keep their alignment. Awake overwrites
 * Instance, so the last component to wake wins.
 */
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.CorgiEngine;

public class DemoWaterMark : MonoBehaviour
{
    public static DemoWaterMark Instance = null;

    public Text m_Demo;
    public Text m_USK;

    void Awake()
    {
        DemoWaterMark.Instance = this;
    }

    public void RefreshMark()
    {
        if (DRALAVIA.CDralaviaGameManager.GetInstance() != null && m_USK != null && m_Demo != null)
        {
            if (DRALAVIA.CDralaviaGameManager.GetInstance().m_goToMap)
            {
                if (m_Demo.gameObject.activeSelf)
                {
                    m_Demo.alignment = TextAnchor.LowerCenter;
                }

                if (m_USK.gameObject.activeSelf)
                {
                    m_USK.alignment = TextAnchor.LowerCenter;
                }

            }
            else
            {
                if (m_Demo.gameObject.activeSelf)
                {
                    m_Demo.alignment = TextAnchor.LowerLeft;
                }

                if (m_USK.gameObject.activeSelf)
                {
                    m_USK.alignment = TextAnchor.LowerLeft;
                }
            }
        }
    }
}
