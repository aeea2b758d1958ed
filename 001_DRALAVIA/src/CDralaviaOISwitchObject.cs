/*
 * Shows one of three controller-specific objects (PlayStation, Nintendo or Xbox) for the first
 * connected InControl device. Device attach, detach and active-change events clear m_deviceSet.
 * Update then re-reads Devices[0] and calls SwitchObj, which hides all three objects before
 * enabling the match. Unknown styles and a missing device fall back to Xbox.
 */
using UnityEngine;

public class CDralaviaOISwitchObject : MonoBehaviour
{
    public GameObject m_psObj;
    public GameObject m_nintendoObj;
    public GameObject m_xBoxObj;

    /// <summary>
    /// The InControl events clear this flag; while it is true, Update does nothing.
    /// </summary>
    private bool m_deviceSet = false;
    private InControl.InputDevice m_device;

    private void Start()
    {
        // The lambdas ignore the device argument and only mark the choice for re-evaluation.
        InControl.InputManager.OnDeviceAttached += inputDevice => OnDeviceAttached();
        InControl.InputManager.OnDeviceDetached += inputDevice => OnDeviceDetached();
        InControl.InputManager.OnActiveDeviceChanged += inputDevice => OnActiveDeviceChanged();

        ResetObjs();
    }

    private void Update()
    {
        if (!m_deviceSet)
        {
            if (InControl.InputManager.Devices.Count > 0 && InControl.InputManager.Devices[0] != InControl.InputDevice.Null)
            {
                m_deviceSet = true;
                m_device = InControl.InputManager.Devices[0];
            }

            SwitchObj();
        }
    }

    private void ResetObjs()
    {
        m_psObj.SetActive(false);
        m_nintendoObj.SetActive(false);
        m_xBoxObj.SetActive(false);

        // When the CorgiEngine input manager exists, ResetObjs itself marks the device as set and
        // shows the Xbox object if no device was recorded. Update then stops rescanning until the
        // next event.
        if (MoreMountains.CorgiEngine.InputManager.Instance)
        {
            m_xBoxObj.SetActive(m_device == null);
            m_deviceSet = true;
        }
    }

    private void SwitchObj()
    {
        ResetObjs();
        if (m_device == null)
        {
            return;
        }

        switch (m_device.DeviceStyle)
        {
            case InControl.InputDeviceStyle.NintendoSwitch:
                m_nintendoObj.SetActive(true);
                break;
            case InControl.InputDeviceStyle.PlayStation4:
                m_psObj.SetActive(true);
                break;
            case InControl.InputDeviceStyle.Xbox360:
            case InControl.InputDeviceStyle.XboxOne:
                m_xBoxObj.SetActive(true);
                break;
            default:
                m_xBoxObj.SetActive(true);
                break;
        }
    }

    private void OnDeviceAttached()
    {
        m_deviceSet = false;
    }

    private void OnDeviceDetached()
    {
        m_deviceSet = false;
    }

    private void OnActiveDeviceChanged()
    {
        m_deviceSet = false;
    }
}
