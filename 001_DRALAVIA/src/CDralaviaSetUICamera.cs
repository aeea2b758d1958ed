/*
 * Points this canvas at the camera on the GUI manager's HUD object when both exist, so it renders
 * through the HUD camera.
 */
using UnityEngine;
using DRALAVIA;
public class CDralaviaSetUICamera : MonoBehaviour
{
    #region Unity
    void Start()
    {
        if (CDralaviaGUIManager.GetInstance() && CDralaviaGUIManager.GetInstance().m_HUD_UI != null)
        {
            this.GetComponent<Canvas>().worldCamera = CDralaviaGUIManager.GetInstance().m_HUD_UI.transform.GetComponent<Camera>();
        }
    }
    #endregion
}
