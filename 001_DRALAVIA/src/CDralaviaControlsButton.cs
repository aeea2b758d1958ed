/*
 * Button handler that adds the settings menu logic through the logic manager and plays a UI sound.
 */
using MoreMountains.Tools;
using UnityEngine;
using DRALAVIA;

public class CDralaviaControlsButton : MonoBehaviour 
{
    public void ShowControls()
    {
		CDralaviaSettingsUIParams uiParams = new CDralaviaSettingsUIParams();

		CLogicManager.Instance.AddLogic<CDralaviaSettingsMenu>();
		CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_buy_00");

    }

}
