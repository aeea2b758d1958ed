/*
 * Ends a level when a collider tagged Player enters this trigger. It pauses the game, turns the
 * player's bounds off, faces the character toward m_runOutDirection and feeds that facing to
 * SetHorizontalMove. It also blocks input through the dialog flag, then calls GoNextScene after
 * m_waitSec via Invoke. GoNextScene removes the current scene's logic from CLogicManager. It then
 * either returns to the world map or stores m_loadScene as the world-map point and adds the
 * loading-scene logic. Both methods share one condition on m_loadScene and StoryProgress, so
 * change them together.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CDralaviaGoToWorldMap : MonoBehaviour 
{
    public enum Direction
    { 
        Left,
        Right
    }

    /// <summary>
    /// Delay in seconds given to Invoke before GoNextScene runs.
    /// </summary>
    public float m_waitSec = 1.0f;
    public Direction m_runOutDirection;
    /// <summary>
    /// An empty value means return to the world map; otherwise the value is stored as the game
    /// manager's current world-map point.
    /// </summary>
    public string m_loadScene = "";

    DRALAVIA.CDralaviaCharacterBehavior m_player;
    PlayerBounds m_playerBounds = null;

    //==============================================================================
    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            // The character and bounds come from the GameManager's player, not from the collider
            // that entered.
            m_player = GameManager.Instance.Player.GetComponent<DRALAVIA.CDralaviaCharacterBehavior>();
            m_playerBounds = GameManager.Instance.Player.GetComponent<PlayerBounds>();

            if (m_player)
            {
                GameManager.Instance.Paused = true;

				m_playerBounds.enabled = false;
				m_player.StopRunning();

                Vector3 direty = m_player.transform.localScale;
                // The sign of the x scale sets facing: -1 for Left, 1 for Right. That same value
                // is passed to SetHorizontalMove.
                direty.x = (m_runOutDirection == Direction.Left) ? -1 : 1;
                m_player.transform.localScale = direty;

                m_player.SetHorizontalMove(m_player.transform.localScale.x);

                // Saves only when the world-map branch of GoNextScene will run: m_loadScene is
                // empty, or it contains "0-2" while StoryProgress is 20.
                if(m_loadScene == "" || (m_loadScene.Contains("0-2") && DRALAVIA.CDralaviaGameDataManager.Instance.StoryProgress == 20))
                {
                    DRALAVIA.CDralaviaGameDataManager.Instance.SaveDataToCurrentSlot();
                }

				InputManager.Instance.m_dialogOpen = true;

                // CancelInvoke drops any pending call from an earlier entry, so GoNextScene runs
                // once, m_waitSec after the latest entry.
                CancelInvoke();
                Invoke("GoNextScene", m_waitSec);
            }
        }
    }

	//==============================================================================
    void GoNextScene()
    {
        // Leaving Hub_Area destroys the GameObject of the first season manager found in the scene.
        if(SceneManager.GetActiveScene().name == "Hub_Area")
        {
            DRALAVIA.CDralaviaSeasonManager season_manager = FindObjectOfType<DRALAVIA.CDralaviaSeasonManager>();
            if(season_manager)
                Destroy(season_manager.gameObject);
        }

        m_player.Freeze();

        CLogicManager.Instance.RemoveLogic(CLogicManager.Instance.GetLogicBySceneName(SceneManager.GetActiveScene().name));

        if (m_loadScene == "" || (m_loadScene.Contains("0-2") && DRALAVIA.CDralaviaGameDataManager.Instance.StoryProgress == 20))
        {
            // Load WorldMap-Scene
            DRALAVIA.CDralaviaGameManager.GetInstance().GotoMap();
        }
        else
        {
            // When StoryProgress is 11, a "0-2" target is rewritten to "0-3" in the field itself.
            // The rewritten name is what gets stored below.
            if(m_loadScene.Contains("0-2") && DRALAVIA.CDralaviaGameDataManager.Instance.StoryProgress == 11)
            {
                m_loadScene = "0-3";
            }
            // Load new Scene
            DRALAVIA.CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = m_loadScene;
            // m_backToHub is true only for the exact name HUB_Area.
            if(m_loadScene == "HUB_Area")
            {
                DRALAVIA.CDralaviaGameManager.GetInstance().m_backToHub = true;
            }
            else
            {
                DRALAVIA.CDralaviaGameManager.GetInstance().m_backToHub = false;
            }

            CLogicManager.Instance.AddLogic<CDralaviaLoadingScene>();
        }

    }

}
