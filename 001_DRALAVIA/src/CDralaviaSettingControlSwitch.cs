/*
 * Flips between two objects on directional input while enabled. LeftRight reacts to Left or Right,
 * and UpDown to Up or Down. Each press toggles which object is active.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;

public class CDralaviaSettingControlSwitch : MonoBehaviour
{
    #region Enums
    public enum SwitchType
    {
        LeftRight = 0, UpDown = 1
    }
    #endregion //Enums

    #region Variables
    public SwitchType       m_switchType;

    public GameObject       m_switchObj_1;
    public GameObject       m_switchObj_2;

    private bool            m_canSwitch;
    /// <summary>
    /// Starts false, so the first press makes m_switchObj_1 active and m_switchObj_2 inactive; the
    /// state persists across disable and enable.
    /// </summary>
    private bool            m_wasSwitch;
    #endregion //Variables

    #region Unity
    void OnEnable()
    {
        m_canSwitch = true;
    }

    void OnDisable()
    {
        m_canSwitch = false;
    }

    void Update()
    {
        if (m_canSwitch)
        {
            if (m_switchType == SwitchType.LeftRight)
            {
                if (InputManager.Instance.m_playerActions.Left.WasPressed || InputManager.Instance.m_playerActions.Right.WasPressed)
                {
                    DoSwitch();
                }
            }
            else
            {
                if (InputManager.Instance.m_playerActions.Up.WasPressed || InputManager.Instance.m_playerActions.Down.WasPressed)
                {
                    DoSwitch();
                }
            }
        }
    }
    #endregion //Unity

    #region Action
    void DoSwitch()
    {
        m_wasSwitch = !m_wasSwitch;

        m_switchObj_1.SetActive(m_wasSwitch);
        m_switchObj_2.SetActive(!m_wasSwitch);
    }
    #endregion //Action
}
