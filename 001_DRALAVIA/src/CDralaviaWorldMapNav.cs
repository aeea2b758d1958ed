/*
 * Moves the world-map character between points. Start places it on the point named by the game
 * manager's m_currentWorldMapPoint, or on m_startPoint, and Update reads the stick while the
 * character is idle. Each point links back to m_firstPoint and forward to m_secondPoint, each
 * along a waypoint array. The hub offers four exits. Starting a move fills m_wayPoints and sets
 * m_isMoving. MoveToPoint then walks the list, hiding the info UI after m_minShowTime and showing
 * it again on arrival. Confirm on a startable point stores the point and runs StartLvl, which
 * swaps this scene's logic for the loading-scene logic.
 */
using MoreMountains.CorgiEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CDralaviaWorldMapNav : MonoBehaviour 
{
    /// <summary>
    /// Fallback point when no world-map point is stored or the stored name matches nothing.
    /// </summary>
    public Transform m_startPoint;
    /// <summary>
    /// Parent searched by FindWorldPoint, so points and the hub must be its descendants.
    /// </summary>
    public Transform m_mapPoints;
    public Transform m_player;
    /// <summary>
    /// World units per second along waypoints. At 2 and 60 frames per second, each frame moves
    /// about 0.033 units.
    /// </summary>
    public float m_moveSpeed = 2;
    public Camera m_uiCam = null;

    /// <summary>
    /// Seconds the info box, level name and confirm button stay visible after a trip starts before
    /// DisableInfos hides them.
    /// </summary>
    [Header("UI-Elements!")]
    public float m_minShowTime = 0.5f;
    public Text m_txtLevelName;
    public Transform m_infoBox;
    public Text m_coinsText;
    public Transform m_btnConfirm;

    //World Map
    CDralaviaWorldMapNavPoint m_currentPoint = null;
    /// <summary>
    /// Stays null unless the start point is the hub; MoveBack fills it when a back link reaches
    /// HUB_Area.
    /// </summary>
    CDralaviaWorldMapNavHubArea m_hubArea = null;

    /// <summary>
    /// Stick direction that moves forward, or HubArea for the four-exit hub. It is copied from the
    /// current point whenever that point changes.
    /// </summary>
    CDralaviaWorldMapNavPoint.MoveToNext m_direction = 0;
    /// <summary>
    /// Stick direction that moves back to m_firstPoint.
    /// </summary>
    CDralaviaWorldMapNavPoint.MoveToNext m_backDirection = 0;

    //Move to next Point
    Vector3 m_currentPos = Vector3.zero;
    /// <summary>
    /// True while following a waypoint path. Update ignores direction and confirm input until
    /// MoveToPoint reaches the last waypoint. m_currentPos above is the unflattened position the
    /// walk steps from.
    /// </summary>
    bool m_isMoving;

    /// <summary>
    /// Path being walked; m_wayPointIdx is the index of the next waypoint to reach.
    /// </summary>
    Transform[] m_wayPoints;
    int m_wayPointIdx = 0;

    Animator m_foxAnim = null;
    /// <summary>
    /// Hashed once so SetBool in Update avoids a string lookup each frame.
    /// </summary>
    int m_animRunning = Animator.StringToHash("Running");

    /// <summary>
    /// Set once a level load begins; Update then only refreshes the coin text.
    /// </summary>
    bool m_startLoadLvl = false;

    /// <summary>
    /// Guards DisableInfos so MoveToPoint starts it once per trip rather than every frame; it is
    /// reset on arrival.
    /// </summary>
    bool m_isDisableCoFun = false;

	//==============================================================================
	void Start()
    {
        // A stored name that matches no point falls back to m_startPoint.
        if (DRALAVIA.CDralaviaGameManager.GetInstance().m_currentWorldMapPoint != string.Empty)
        {
            Transform point = FindWorldPoint(DRALAVIA.CDralaviaGameManager.GetInstance().m_currentWorldMapPoint);
            if (point)
            {
                m_currentPoint = point.GetComponent<CDralaviaWorldMapNavPoint>();
                m_hubArea = point.GetComponent<CDralaviaWorldMapNavHubArea>();
            }
              
            else
            {
                m_currentPoint = m_startPoint.GetComponent<CDralaviaWorldMapNavPoint>();
                m_hubArea = m_startPoint.GetComponent<CDralaviaWorldMapNavHubArea>();
            }
        }
        else
        {
            m_currentPoint = m_startPoint.GetComponent<CDralaviaWorldMapNavPoint>();
            m_hubArea = m_startPoint.GetComponent<CDralaviaWorldMapNavHubArea>();
        }

        Vector3 playerPos;
        if (m_currentPoint)
        {
            m_direction = m_currentPoint.m_direction;
            m_backDirection = m_currentPoint.m_backDirection;
            playerPos = m_currentPoint.transform.position;
        }
        else
        {
            m_direction = m_hubArea.m_direction;
            m_backDirection = m_direction;
            playerPos = m_hubArea.transform.position;
            m_currentPoint = m_hubArea;
        }

        // z is forced to 0 so the character sits on the 2D plane whatever depth the point has.
        playerPos.z = 0;

        //Seting Player by the Position
        m_player.position = playerPos;
        m_currentPos = playerPos;
        m_foxAnim = m_player.GetComponent<Animator>();

        SetInfoText();
        SetCoinsText();
    }

    //==============================================================================
    Transform FindWorldPoint(string _worldMapPointName)
    {
       // Matches descendants by GameObject name and returns the first hit in hierarchy order. The
       // first hub area is then compared, and null is returned if nothing matches.
       CDralaviaWorldMapNavPoint[] children = m_mapPoints.GetComponentsInChildren<CDralaviaWorldMapNavPoint>();

        foreach (CDralaviaWorldMapNavPoint child in children)
        {
            if (child.transform.name == _worldMapPointName)
            {
                return child.transform;
            }
        }

        CDralaviaWorldMapNavHubArea hubArea = m_mapPoints.GetComponentInChildren<CDralaviaWorldMapNavHubArea>();

        if (hubArea.transform.name == _worldMapPointName)
        {
            return hubArea.transform;
        }

        return null;
    }

	//==============================================================================
	void Update()
    {
        // Coins refresh every frame, before any of the early returns below.
        SetCoinsText();

		if (m_startLoadLvl)
        {
            return;
        }

        // The dialog flag, set by the level-exit trigger and the path animation, freezes all map
        // input.
        if(InputManager.Instance.m_dialogOpen == true)
		{
			return;
		}

        // PauseIsPressed reads Paused after Pause() has run, so it shows or hides the UI for the
        // new state.
        if (InputManager.Instance.m_playerActions.Pause.WasPressed)
        {
            DRALAVIA.CDralaviaGameManager.GetInstance().Pause();
            PauseIsPressed();
        }
        else
        {
            //Pause
            if(DRALAVIA.CDralaviaGameManager.GetInstance().Paused)
                return;

		    // A character hidden by PauseIsPressed is shown again on the first unpaused frame, and
		    // that frame skips input.
		    if(m_player.gameObject.activeSelf == false)
			    m_player.gameObject.SetActive(true);
            else if (!m_isMoving)
            {
             
                // Back input is tried only when SetNextPoint returns false. SetNextPoint returns
                // true whenever the forward stick is held, even if the move was refused.
                if (SetNextPoint() == false)
                {
                    SetLastPoint();
                }

                // If a move started this frame, m_currentPoint is already the destination, so
                // confirm tests that point.
                if (InputManager.Instance.m_playerActions.Confirm.WasPressed)
                {
                    if (m_currentPoint.CanStartLevel() == true)
                    {
                        LoadSelectedLevel();
                    }else if(m_currentPoint.m_isBonusLvl == true && !m_currentPoint.LevelCompled(m_currentPoint.name))
                    {
                        GameObject[] objs = new GameObject[2] {m_btnConfirm.gameObject, m_txtLevelName.gameObject };
                        DRALAVIA.CDralaviaGUIManager.GetInstance().m_systemInfoPanel.ShowSystemInfo(CDralaviaSystemInfo.InfoType.BonusLevel, -1, objs);
                    }
                }
            }
            else
            {
                MoveToPoint();
                // The system info panel is closed on every moving frame.
                DRALAVIA.CDralaviaGUIManager.GetInstance().m_systemInfoPanel.CloseInfo(false);
            }
        }

        // Running follows m_isMoving. Frames that return early skip this, so the animator keeps
        // its last value.
        m_foxAnim.SetBool(m_animRunning, m_isMoving);
    }

	//==============================================================================
	public void PauseIsPressed()
    {
        // Hides the character, level name and confirm button while paused and shows them
        // otherwise. The info box follows only when the current point's level info has
        // ShowInfoBox.
        m_player.gameObject.SetActive(!DRALAVIA.CDralaviaGameManager.GetInstance().Paused);
        m_txtLevelName.gameObject.SetActive(!DRALAVIA.CDralaviaGameManager.GetInstance().Paused);
        m_btnConfirm.gameObject.SetActive(!DRALAVIA.CDralaviaGameManager.GetInstance().Paused);

		DRALAVIA.CDralaviaLevelInfo levelInfo = DRALAVIA.CDralaviaGameManager.GetInstance().GetLevelInfo(m_currentPoint.transform.name);

		if(levelInfo.ShowInfoBox == true)
			m_infoBox.gameObject.SetActive(!DRALAVIA.CDralaviaGameManager.GetInstance().Paused);
    }

	//==============================================================================
	void LoadSelectedLevel()
    {
        // An empty m_levelName makes confirm do nothing. The point names are stored before
        // StartLvl so the next world-map Start returns to this point.
        if (m_currentPoint.m_levelName != string.Empty)
        {
            m_startLoadLvl = true;

            DRALAVIA.CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = m_currentPoint.transform.name;

            DRALAVIA.CDralaviaGameManager.GetInstance().m_currentWorldMapPointName = m_currentPoint.m_visibleName;

            StartCoroutine(StartLvl());
        }
    }

	//==============================================================================
	void MoveToPoint()
    {
        if (m_wayPoints.Length > 0)
        {
            // MoveTowards never overshoots, so the character lands exactly on each waypoint; only
            // the transform's z is forced to 0.
            m_currentPos = Vector3.MoveTowards(m_currentPos, m_wayPoints[m_wayPointIdx].position, m_moveSpeed * Time.deltaTime);

            m_player.position = new Vector3(m_currentPos.x, m_currentPos.y, 0);

            // The first moving frame starts DisableInfos, and the flag stops later frames from
            // restarting it.
            if (m_wayPointIdx < m_wayPoints.Length && m_isDisableCoFun == false)
            {
                StopAllCoroutines();
                StartCoroutine(DisableInfos());
            }

            // Within 0.02 units counts as reached. For example, three waypoints use indices 0, 1
            // and 2, and the trip ends when the index becomes 3.
            if (Vector3.Distance(m_currentPos, m_wayPoints[m_wayPointIdx].position) < 0.02f)
            {
                ++m_wayPointIdx;
                if (m_wayPointIdx >= m_wayPoints.Length)
                {
                    m_isMoving = false;
                    // Cancels a DisableInfos still waiting, so the UI shown below is not hidden
                    // afterwards.
                    StopAllCoroutines();
                    m_isDisableCoFun = false;

                    m_infoBox.gameObject.SetActive(true);

                    m_txtLevelName.gameObject.SetActive(true);

                    // The confirm button appears only in the cases Update's confirm handler acts
                    // on: a startable level or an uncompleted bonus level.
                    if(m_currentPoint.CanStartLevel() == true)
                        m_btnConfirm.gameObject.SetActive(true);
                    else if(m_currentPoint.m_isBonusLvl == true && !m_currentPoint.LevelCompled(m_currentPoint.name))
                        m_btnConfirm.gameObject.SetActive(true);

                    // The index is reset for the next trip. m_currentPoint already holds the
                    // destination, so SetInfoText describes it.
                    m_wayPointIdx = 0;
                    SetInfoText();
                }
                else
                {
                    // Turns toward the next waypoint as soon as the previous one is reached.
                    SetLookDir(m_wayPoints[m_wayPointIdx].position);
                }
            }
        }
    }

	//==============================================================================
	IEnumerator DisableInfos()
    {
        // The flag is set before the wait. The three UI items are hidden only if the trip outlasts
        // m_minShowTime, since arrival stops this coroutine.
        m_isDisableCoFun = true;

        yield return new WaitForSeconds(m_minShowTime);
        m_infoBox.gameObject.SetActive(false);
        m_txtLevelName.gameObject.SetActive(false);
        m_btnConfirm.gameObject.SetActive(false);
    }

    //Movement
    void SetLastPoint()
    {
        // Every listed direction runs the same check, while HubArea and any unlisted value never
        // move back.
        switch (m_backDirection)
        {
            case CDralaviaWorldMapNavPoint.MoveToNext.Left:
                if (IsDirPressed(m_backDirection))
                {
                    MoveBack();
                    return;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.Right:
                if (IsDirPressed(m_backDirection))
                {
                    MoveBack();
                    return;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.Up:
                if (IsDirPressed(m_backDirection))
                {
                    MoveBack();
                    return;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.Down:
                if (IsDirPressed(m_backDirection))
                {
                    MoveBack();
                    return;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.LeftDown:
                if (IsDirPressed(m_backDirection))
                {
                    MoveBack();
                    return;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.LeftUp:
                if (IsDirPressed(m_backDirection))
                {
                    MoveBack();
                    return;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.RightDown:
                if (IsDirPressed(m_backDirection))
                {
                    MoveBack();
                    return;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.RightUp:
                if (IsDirPressed(m_backDirection))
                {
                    MoveBack();
                    return;
                }
                break;
        }
    }

    //Movement
    bool SetNextPoint()
    {
        bool foundPoint = false;

        // Returns true when the held stick matches m_direction, whether or not the move was
        // accepted.
        switch (m_direction)
        {
            case CDralaviaWorldMapNavPoint.MoveToNext.Left:
                if (IsDirPressed(m_direction))
                {
                    NextWaypoint();
                    foundPoint = true;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.Right:
                if (IsDirPressed(m_direction))
                {
                    NextWaypoint();
                    foundPoint = true;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.Up:
                if (IsDirPressed(m_direction))
                {
                    NextWaypoint();
                    foundPoint = true;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.Down:
                if (IsDirPressed(m_direction))
                {
                    NextWaypoint();
                    foundPoint = true;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.LeftDown:
                if (IsDirPressed(m_direction))
                {
                    NextWaypoint();
                    foundPoint = true;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.LeftUp:
                if (IsDirPressed(m_direction))
                {
                    NextWaypoint();
                    foundPoint = true;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.RightDown:
                if (IsDirPressed(m_direction))
                {
                    NextWaypoint();
                    foundPoint = true;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.RightUp:
                if (IsDirPressed(m_direction))
                {
                    NextWaypoint();
                    foundPoint = true;
                }
                break;
            // On the hub the stick picks an exit: Right is 1, Down 2, Left 3 and Up 4. The checks
            // are independent, so if several match, each accepted call overwrites the one before
            // and the last wins.
            case CDralaviaWorldMapNavPoint.MoveToNext.HubArea:
                if (IsDirPressed(CDralaviaWorldMapNavPoint.MoveToNext.Right))
                {
                    SetLevelArea(1);
                    foundPoint = true;
                }
                if (IsDirPressed(CDralaviaWorldMapNavPoint.MoveToNext.Down))
                {
                    SetLevelArea(2);
                    foundPoint = true;
                }
                if (IsDirPressed(CDralaviaWorldMapNavPoint.MoveToNext.Left))
                {
                    SetLevelArea(3);
                    foundPoint = true;
                }
                if (IsDirPressed(CDralaviaWorldMapNavPoint.MoveToNext.Up))
                {
                    SetLevelArea(4);
                    foundPoint = true;
                }
                break;
        }

        return foundPoint;
    }

    bool IsDirPressed(CDralaviaWorldMapNavPoint.MoveToNext _move)
    {
        // A cardinal direction needs that axis beyond 0.8 in magnitude. A diagonal accepts either
        // of its axes, so RightUp fires on X at 0.9 alone or Y at 0.9 alone. HubArea and other
        // values return false.
        switch (_move)
        {
            case CDralaviaWorldMapNavPoint.MoveToNext.Left:
                if (InputManager.Instance.m_playerActions.Move.X < -0.8f)
                {
                    return true;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.Right:
                if (InputManager.Instance.m_playerActions.Move.X > 0.8f)
                {
                    return true;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.Up:
                if (InputManager.Instance.m_playerActions.Move.Y > 0.8f)
                {
                    return true;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.Down:
                if (InputManager.Instance.m_playerActions.Move.Y < -0.8f)
                {
                    return true;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.LeftUp:
                if (InputManager.Instance.m_playerActions.Move.X < -0.8f || InputManager.Instance.m_playerActions.Move.Y > 0.8f)
                {
                    return true;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.LeftDown:
                if (InputManager.Instance.m_playerActions.Move.X < -0.8f || InputManager.Instance.m_playerActions.Move.Y < -0.8f)
                {
                    return true;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.RightUp:
                if (InputManager.Instance.m_playerActions.Move.X > 0.8f || InputManager.Instance.m_playerActions.Move.Y > 0.8f)
                {
                    return true;
                }
                break;
            case CDralaviaWorldMapNavPoint.MoveToNext.RightDown:
                if (InputManager.Instance.m_playerActions.Move.X > 0.8f || InputManager.Instance.m_playerActions.Move.Y < -0.8f)
                {
                    return true;
                }
                break;
        }

        return false;
    }

    //Movement
    void NextWaypoint()
    {
        // Does nothing without a forward link or when the linked point's m_available is false.
        if (m_currentPoint.m_secondPoint == null)
        {
            return;
        }

        if (!m_currentPoint.m_secondPoint.GetComponent<CDralaviaWorldMapNavPoint>().m_available)
            return;

        // With a path, the walk starts from the current point's position; without one, the
        // character jumps straight to the target.
        if (m_currentPoint.m_secondPointNav.Length > 0)
        {
            m_wayPoints = m_currentPoint.m_secondPointNav;
            m_wayPointIdx = 0;
            m_isMoving = true;
            m_currentPos = m_currentPoint.transform.position;
            SetLookDir(m_wayPoints[0].position);
        }
        else
            m_player.position = m_currentPoint.m_secondPoint.position;

        // m_currentPoint switches to the destination at once, before the walk ends, so the
        // direction fields already describe the destination.
        m_currentPoint = m_currentPoint.m_secondPoint.GetComponent<CDralaviaWorldMapNavPoint>();
        m_direction = m_currentPoint.m_direction;
        m_backDirection = m_currentPoint.m_backDirection;
    }

    //Movement
    void SetLookDir(Vector3 _nextPoint)
    {
        // An equal x keeps the current facing, so a purely vertical segment does not flip the
        // sprite.
        if (_nextPoint.x - m_player.position.x < 0.0f)
        {
            SwitchLookDir(true);
        }
        else if (_nextPoint.x - m_player.position.x > 0.0f)
        {
            SwitchLookDir(false);
        }
    }

    //Movement
    void SwitchLookDir(bool _left)
    {
        // Facing is the sign of the x scale; its size is set to 1 while y and z are kept.
        m_player.localScale = new Vector3(_left ? -1 : 1, m_player.localScale.y, m_player.localScale.z);
    }

    //Movement
    bool SetLevelArea(int _area)
    {
        // An area whose point is unavailable returns false and changes no state.
        Vector3 playerPos = Vector3.zero;
        switch (_area)
        {
            case 1:
                if (m_hubArea.m_firstPoint.GetComponent<CDralaviaWorldMapNavPoint>().m_available == false)
                    return false;

                playerPos = m_hubArea.m_firstPoint.position;
                m_currentPoint = m_hubArea.m_firstPoint.GetComponent<CDralaviaWorldMapNavPoint>();
                m_wayPoints = m_hubArea.m_firstPointNav;
                break;
            case 2:
                if (m_hubArea.m_secondPoint.GetComponent<CDralaviaWorldMapNavPoint>().m_available == false)
                    return false;

                playerPos = m_hubArea.m_secondPoint.position;
                m_currentPoint = m_hubArea.m_secondPoint.GetComponent<CDralaviaWorldMapNavPoint>();
                m_wayPoints = m_hubArea.m_secondPointNav;
                break;
            case 3:
                if (m_hubArea.m_thirdPoint.GetComponent<CDralaviaWorldMapNavPoint>().m_available == false)
                    return false;

                playerPos = m_hubArea.m_thirdPoint.position;
                m_currentPoint = m_hubArea.m_thirdPoint.GetComponent<CDralaviaWorldMapNavPoint>();
                m_wayPoints = m_hubArea.m_thirdPointNav;
                break;
            case 4:
                if (m_hubArea.m_fourthPoint.GetComponent<CDralaviaWorldMapNavPoint>().m_available == false)
                    return false;

                playerPos = m_hubArea.m_fourthPoint.position;
                m_currentPoint = m_hubArea.m_fourthPoint.GetComponent<CDralaviaWorldMapNavPoint>();
                m_wayPoints = m_hubArea.m_fourthPointNav;
                break;
        }

        playerPos.z = 0;

        // With no path, the character is placed at the exit point; otherwise the walk starts from
        // the hub's position.
        if (m_wayPoints.Length <= 0)
            m_player.position = playerPos;
        else
        {
            m_wayPointIdx = 0;
            m_isMoving = true;
            m_currentPos = m_hubArea.transform.position;
            SetLookDir(m_wayPoints[0].position);
        }


        m_direction = m_currentPoint.m_direction;
        m_backDirection = m_currentPoint.m_backDirection;

        return true;
    }

    //Movement
    void MoveBack()
    {
        // Walks back along the current point's m_firstPointNav from that point's own position; an
        // empty path jumps straight to m_firstPoint.
        m_currentPos = m_currentPoint.transform.position;
        m_wayPointIdx = 0;
        m_wayPoints = m_currentPoint.m_firstPointNav;
        m_isMoving = m_wayPoints.Length > 0;
        if (m_wayPoints.Length > 0)
            SetLookDir(m_wayPoints[0].position);
        else
            m_player.position = m_currentPoint.m_firstPoint.position;

        // A back link to the object named HUB_Area makes the hub component current, caching it in
        // m_hubArea if it was null, so SetLevelArea can use it afterwards.
        if (m_currentPoint.m_firstPoint.name == "HUB_Area")
        {
            if (m_hubArea == null)
            {
                m_hubArea = m_currentPoint.m_firstPoint.GetComponent<CDralaviaWorldMapNavHubArea>();
            }

            m_direction = m_hubArea.m_direction;
            m_backDirection = m_hubArea.m_backDirection;
            m_currentPoint = m_hubArea;
        }
        else
        {
            m_currentPoint = m_currentPoint.m_firstPoint.GetComponent<CDralaviaWorldMapNavPoint>();
            m_direction = m_currentPoint.m_direction;
            m_backDirection = m_currentPoint.m_backDirection;
        }
    }

    void SetInfoText()
    {
		// The info box is always filled for the point's name. The level name is set only when
		// m_visibleName parses as a positive integer, which becomes the localisation key. For
		// example, "3" calls Get(3), while "Hub" fails to parse, gives 0 and leaves the text
		// unchanged.
		DRALAVIA.CDralaviaGameManager.GetInstance().SetInfoBox(m_infoBox, m_currentPoint.transform.name);

        int number = -1;
        int.TryParse(m_currentPoint.m_visibleName, out number);

        if (number <= 0)
            return;

        m_txtLevelName.gameObject.SetActive(true);

        m_txtLevelName.text = CDralaviaLocaManager.GetInstance().Get(number);
    }

    void SetCoinsText()
    {
        // The "0" format rounds the points to a whole number with no group separators.
        m_coinsText.text = GameManager.Instance.Points.ToString("0");
    }

    IEnumerator StartLvl()
    {
        //Sound!
        CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_buy_00", PlayType.SFX);

        // Logic removal and loading wait 0.2 seconds after the sound starts.
        yield return new WaitForSeconds(0.2f);

        CLogicManager.Instance.RemoveLogic(CLogicManager.Instance.GetLogicBySceneName(SceneManager.GetActiveScene().name));

        // When m_goToTitle is set, the current logic is still removed but no loading logic is
        // added.
        if (DRALAVIA.CDralaviaGameManager.GetInstance().m_goToTitle == false)
        {
            CLogicManager.Instance.AddLogic<CDralaviaLoadingScene>();
        }
    }

}
