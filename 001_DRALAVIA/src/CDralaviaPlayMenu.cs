/*
 * Logic for the save-slot menu scene, which publishes Instance in its constructor, before OnStart
 * runs. OnStart hides the HUD, clears the game manager's menu flag and starts music: the boss
 * final theme when the melody cheat is on, otherwise the title track. StartGame loads or creates
 * the chosen slot's save, removes this logic and queues the loading scene, with the destination
 * chosen by story progress. Reload and BackToMainMenu set m_isReload, so OnEnd leaves both menu
 * themes playing.
 */
using DRALAVIA;
using UnityEngine;
using UnityEngine.UI;

public class CDralaviaPlayMenu : CLogic
{
    public CDralaviaPlayMenu()
        : base()
    {
        Scene = "PlayMenu";
        m_Instance = this;
    }

    public static CDralaviaPlayMenu Instance
    {
        get { return m_Instance; }
    }

    /// <summary>
    /// Set by Reload and BackToMainMenu; while it is true, OnEnd skips stopping lvl_main_theme and
    /// lvl_Boss_Final_theme, so the music carries on into the next scene.
    /// </summary>
    bool m_isReload = false;

    public override void OnStart()
    {
        if (CDralaviaGUIManager.GetInstance())
        {
            CDralaviaGUIManager.GetInstance().HUD.SetActive(false);
        }

        base.OnStart();

        if (CDralaviaGameManager.GetInstance())
        {
            CDralaviaGameManager.GetInstance().m_isMenu = false;
        }

        if (CDralaviaGameManager.GetInstance().m_melodieCheat)
        {
            if (CAudioManager.Instance != null)
            {
                if (!CAudioManager.Instance.IsPlaying("lvl_Boss_Final_theme"))
                    CAudioManager.Instance.PlayAndFadeIn("lvl_Boss_Final_theme", PlayType.Loop);
            }
        }
        else
        {
            // Checks lvl_main_theme, the same name OnEnd stops, before asking the mixer for the
            // Title sound.
            if (!CAudioManager.Instance.IsPlaying("lvl_main_theme"))
                CDralaviaAudioMixer.Instance.PlayLvlSound("Title");
        }
    }

    public override void OnEnd()
    {
        if (CAudioManager.Instance != null)
        {
            if (!m_isReload)
            {
                CAudioManager.Instance.Stop("lvl_main_theme");
                CAudioManager.Instance.Stop("lvl_Boss_Final_theme");
            }
        }

        m_Instance = null;

        base.OnEnd();
    }

    /// <summary>
    /// m_isReload is set before RemoveLogic, so OnEnd keeps the music whenever it runs; the loading
    /// scene is added only after this logic is removed.
    /// </summary>
    public void Reload()
    {
        m_isReload = true;

        CLogicManager.Instance.RemoveLogic(this);

        CLogicManager.Instance.AddLogic<CDralaviaLoadingScene>();
    }

    /// <summary>
    /// A null slot gets a fresh SaveGameData filled from the "User" defaults before it goes to the
    /// data manager. Story progress 0 routes to "Intro" with the map off, and any other value
    /// routes to "HUB_Area" with the map on; for example, progress 3 goes to the hub.
    /// </summary>
    public void StartGame(int SlotIndex)
    {
        var saveGames = CDralaviaGameManager.GetInstance().GetSaveGames();
        if (saveGames[SlotIndex] == null)
        {
            saveGames[SlotIndex] = new SaveGameData();
            CSaveDataManager.Instance.ReadDefaultSaveData("User", saveGames[SlotIndex]);
        }

        CDralaviaGameDataManager.Instance.SetSaveData(saveGames[SlotIndex], SlotIndex);

        CLogicManager.Instance.RemoveLogic(this);

        CDralaviaGameManager.GetInstance().m_goToTitle = false;

        if (CDralaviaGameDataManager.Instance.StoryProgress == 0)
        {
            CDralaviaGameManager.GetInstance().m_goToMap = false;
            CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = "Intro";
        }
        else
        {
            CDralaviaGameManager.GetInstance().m_goToMap = true;
            CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = "HUB_Area";
        }


        CLogicManager.Instance.AddLogic<CDralaviaLoadingScene>();
    }

    /// <summary>
    /// Follows the same flow as the one-argument StartGame, but a newly created slot also takes
    /// _difficulty and has m_unlockPotion cleared; an existing save keeps its stored difficulty.
    /// </summary>
    public void StartGame(int SlotIndex, int _difficulty)
    {
        var saveGames = CDralaviaGameManager.GetInstance().GetSaveGames();
        if (saveGames[SlotIndex] == null)
        {
            saveGames[SlotIndex] = new SaveGameData();
            CSaveDataManager.Instance.ReadDefaultSaveData("User", saveGames[SlotIndex]);

            saveGames[SlotIndex].Difficulty = _difficulty;
            saveGames[SlotIndex].m_unlockPotion = false;
        }

        CDralaviaGameDataManager.Instance.SetSaveData(saveGames[SlotIndex], SlotIndex);

        CLogicManager.Instance.RemoveLogic(this);

        CDralaviaGameManager.GetInstance().m_goToTitle = false;


        if (CDralaviaGameDataManager.Instance.StoryProgress == 0)
        {
            CDralaviaGameManager.GetInstance().m_goToMap = false;
            CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = "Intro";
        }
        else
        {
            CDralaviaGameManager.GetInstance().m_goToMap = true;
            CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = "HUB_Area";
        }

        CLogicManager.Instance.AddLogic<CDralaviaLoadingScene>();
    }

    /// <summary>
    /// Only sets the destination to "MainMenu" and marks a reload; it neither removes this logic
    /// nor adds the loading scene.
    /// </summary>
    public void BackToMainMenu()
    {
        CDralaviaGameManager.GetInstance().m_goToTitle = false;
        CDralaviaGameManager.GetInstance().m_goToMap = false;
        CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = "MainMenu";

        m_isReload = true;
    }

    private static CDralaviaPlayMenu m_Instance = null;
}
