/*
 * Animation callbacks. AnimStart sets the dialog flag, which stops world-map input; AnimComp shows
 * m_waypointGraphic and clears the flag so input resumes.
 */
using UnityEngine;

public class CDralaviaPathGraphAnim : MonoBehaviour 
{
    public GameObject m_waypointGraphic;

    //==============================================================================
    public void AnimComp()
    {
        m_waypointGraphic.SetActive(true);
        MoreMountains.CorgiEngine.InputManager.Instance.m_dialogOpen = false;
    }

    //==============================================================================
    public void AnimStart()
    {
        MoreMountains.CorgiEngine.InputManager.Instance.m_dialogOpen = true;
    }
}
