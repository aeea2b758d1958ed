/*
 * Shows a prompt sprite that matches the current input device. Until a device is recorded, Update
 * checks InControl's first device. If one is attached, it picks a sprite by the device's style;
 * otherwise it applies the PC sprite, and does so on every frame while no device is present. The
 * attach, detach and active-device events only clear m_deviceSet, which makes the next Update pick
 * the sprite again. SetSprite writes to the Image if there is one, else to the SpriteRenderer, and
 * otherwise looks for one of them in the children once.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using InControl;
using UnityEngine.UI;
using Facepunch.Steamworks;

public class CDralaviaSwitchImage : MonoBehaviour
{
    public Sprite m_psImage;
    public Sprite m_pcImage;
    public Sprite m_nintendoImage;
    public Sprite m_xBoxImage;
	public bool m_findImageInChild = false;
    public Image m_image;
	public bool m_findSpriteRendererInChild = false;
    public SpriteRenderer m_spriteRenderer;
    private bool m_deviceSet = false;
    private InputDevice m_device;

    private void Start()
    {
        // Each handler ignores its device argument and just forces a recheck.
        InControl.InputManager.OnDeviceAttached += (inputDevice) => OnDeviceAttached();
        InControl.InputManager.OnDeviceDetached += (inputDevice) => OnDeviceDetached();
        InControl.InputManager.OnActiveDeviceChanged += (inputDevice) => OnActiveDeviceChanged();
		if(MoreMountains.CorgiEngine.InputManager.Instance)
		{
		}

	}

	private void Update()
	{
		if(!m_deviceSet)
		{
			// InputDevice.Null is InControl's placeholder for "no device", so it counts as having
			// no controller.
			if(InControl.InputManager.Devices.Count>0 && InControl.InputManager.Devices[0] != InControl.InputDevice.Null)
			{
				m_deviceSet = true;
				m_device = InControl.InputManager.Devices[0];
				SwitchImage(false);
			}
			else
			{
				SwitchImage(true);
			}
		}
    }

	/// <summary>
	/// Sets the image sprite.
	/// <param name="_sprite">Sprite</param>
	/// </summary>
	private void SetSprite(Sprite _sprite)
	{
		if (m_image!=null)
		{
			m_image.sprite = _sprite;
		}
		else if(m_spriteRenderer)
		{
			m_spriteRenderer.sprite = _sprite;
		}
		else if(m_findImageInChild)
		{
			// The flag is cleared before the recursive call, so a missing child component ends the
			// recursion instead of repeating the search.
			m_findImageInChild = false;
			m_image = GetComponentInChildren<Image>();
               
			SetSprite(_sprite);
		}
		else if(m_findSpriteRendererInChild)
		{
			m_findSpriteRendererInChild = false;
			m_spriteRenderer = GetComponentInChildren<SpriteRenderer>();
			SetSprite(_sprite);
		}

	}

	/// <summary>
	/// Switchs the image.
	/// <param name="_none">if set to <c>true</c> none.</param>
	/// </summary>
	private void SwitchImage(bool _none)
    {
        if (!_none)
        {
            switch (m_device.DeviceStyle)
            {
                case InputDeviceStyle.NintendoSwitch:
                    SetSprite(m_nintendoImage);
                    break;
                case InputDeviceStyle.PlayStation4:
                    SetSprite(m_psImage);
                    break;
                case InputDeviceStyle.Xbox360:
                case InputDeviceStyle.XboxOne:
                    SetSprite(m_xBoxImage);
                    break;
                // Any style not listed, including unknown controllers, gets the Xbox sprite.
                default:
                    SetSprite(m_xBoxImage);
                    break;
            }
        }
        else
        {
            SetSprite(m_pcImage);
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
