/*
 * Drives the "HUD" scene as a non-popup logic screen. It publishes itself through the static
 * Instance while running, from OnStart until OnEnd. On start it finds the "LoadingScreen" object
 * and shows or hides it according to the flag in the parameters that OnParams received. OnParams
 * must therefore run before OnStart.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using DRALAVIA;
using UnityEngine.UI;

public class CDralaviaHUDLoader : CLogicUGui
{
	/// <summary>
	/// Null except between OnStart and OnEnd.
	/// </summary>
	private static CDralaviaHUDLoader m_Instance = null;

	public static CDralaviaHUDLoader Instance
	{
		get
		{
			return m_Instance;
		}
	}

    public GameObject m_loadingScreen;

    private HUDLogicParams m_Params;
    
    public CDralaviaHUDLoader()
	{
		Scene = "HUD";
		IsPopup = false;
	}

	public override void OnParams(CLogicParams _Params)
	{		
		// The `as` cast leaves m_Params null for any other parameter type, and OnStart then fails
		// when it reads ShowLoadingScreen.
		m_Params = _Params as HUDLogicParams;
	}

	public override void OnStart()
	{
		base.OnStart();
		
		m_Instance = this;
        // If no object has this name, the field stays null and ShowLoadingScreen and
        // HideLoadingScreen do nothing.
        m_loadingScreen = GameObject.Find("LoadingScreen");
        if (m_Params.ShowLoadingScreen){
            ShowLoadingScreen();
        }
        else
            HideLoadingScreen();
        CDralaviaDebug.Assert(m_Instance.m_bScreenInit, "Starting HUD");
    }

	public override void OnEnd()
	{
		base.OnEnd();
		m_Instance = null;
	}

    public void ShowLoadingScreen()
    {
        if (m_loadingScreen)
        {
            m_loadingScreen.SetActive(true);
            m_loadingScreen.GetComponent<Image>().enabled = true;
        }
    }

    public void HideLoadingScreen()
    {
        if (m_loadingScreen)
        {
            m_loadingScreen.SetActive(false);
            m_loadingScreen.GetComponent<Image>().enabled = false;
        }
    }


}
