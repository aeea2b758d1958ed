/*
 * Polls each frame until CDralaviaGUIManager exists, then takes the Camera on its m_HUD_UI object
 * once, makes it clear nothing and render to the screen instead of a texture.
 */
using UnityEngine;
using DRALAVIA;

public class CDralaviaSwitchHUDCamera : MonoBehaviour
{
    public Camera		camera			= null;
    private bool		camSwitched		= false;

	// Use this for initialization
	void Start ()
	{
	}

	void Update()
	{
        if (!camSwitched && CDralaviaGUIManager.GetInstance())
        {
            camera = CDralaviaGUIManager.GetInstance().m_HUD_UI.GetComponent<Camera>();
            camSwitched = true;

            camera.clearFlags = CameraClearFlags.Nothing;
            camera.targetTexture = null;
		}
	}
}
