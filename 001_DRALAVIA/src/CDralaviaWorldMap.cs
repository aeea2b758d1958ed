/*
 * Scene logic for the world map. The constructor names the scene and runs the game manager's cheat
 * check. OnStart registers this object as the static instance and as the game manager's current
 * logic, hides the HUD and both prompt buttons, and starts the map music. OnEnd stops that music
 * before clearing the instance.
 */
using UnityEngine;
using DRALAVIA;

public class CDralaviaWorldMap : CLogic
{
    private static CDralaviaWorldMap m_Instance = null;
    public static CDralaviaWorldMap Instance
    {
        get
        {
            return m_Instance;
        }
    }
    public CDralaviaWorldMap()
    {
        Scene = "WorldMap";
        CDralaviaGameManager.GetInstance().CheckCheats();
    }

    public override void OnStart()
    {
        base.OnStart();

        m_Instance = this;
        CDralaviaGameManager.GetInstance().m_CurrentLogic = this;

        CDralaviaDebug.Log("Starting WorldMap");

        if (CDralaviaGUIManager.GetInstance() != null)
        {
            CDralaviaGUIManager.GetInstance().HUD.SetActive(false);

            CDralaviaGUIManager.GetInstance().ShowBtnAbort(false, 0);
            CDralaviaGUIManager.GetInstance().ShowBtnConfirm(false, 0);
        }
        CDralaviaAudioMixer.Instance.PlayLvlSound("Map");
    }

    public override void OnEnd()
    {
        CDralaviaAudioMixer.Instance.StopLvlSound("Map");
        base.OnEnd();
        m_Instance = null;
    }
}
