/*
 * Runs a boss that patrols a looping chain of points, alternating timed wait and walk phases. It
 * speeds up each time GetHurt is called with the potion flag while the health component reports
 * dizzy. Update sends each frame down one of three paths: the intro walk and dialog, the fight
 * loop, or the death sequence. Every state change goes through SwitchState, which applies animator
 * and movement setup only on a real change and then restarts the shared timer. WaitForAction
 * compares that timer against the duration chosen by m_waitState. On death the boss keeps walking
 * until Move reports the end of its path, then the Die coroutine whites out the screen, returns
 * the camera to the player and destroys the boss.
 */
using UnityEngine;
using System.Collections;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;
using DRALAVIA;
using UnityEngine.UI;
using PRG.UtilityBase;
using UnityEngine.SceneManagement;

public class CDralaviaEnemySpitefulSpider : CDralaviaEnemyBoss {

    // -------------------------------------------------------------------------
    //  subclasses
    // -------------------------------------------------------------------------
    #region subclasses

    private enum BossState {
        /// <summary>
        /// Default value, so m_lastState starts as none and the first SwitchState call from Start
        /// always applies Init; as a next state it means WaitForAction starts nothing when the
        /// timer runs out.
        /// </summary>
        none,
        Walk,
        Wait,
        Hurt,
        Init,
    }

    /// <summary>
    /// Chooses which TimeSetting duration GetCurrentWaitTime returns; none and Hurt give zero, so a
    /// pending next state fires on the next frame.
    /// </summary>
    private enum WaitState {
        none,
        AfterIntro,
        Dizzy,
        Wait,
        Hurt,
    }

    [System.Serializable]
    public class MovementSetting {
        public Transform introPosition;

        /// <summary>
        /// Visited in order and wrapped back to index 0 after the last, so at least one point is
        /// needed. Nearing index 0, or heading for index 1 after death, ends the death walk in
        /// IsDie.
        /// </summary>
        [Space(10)]
        public Transform[] movePoints;

        [Space(10)]
        public float walkSpeed = 0.75f;
        /// <summary>
        /// Added once per hit to both walk speed and animator speed, e.g. two hits at 0.2 give 1.4x
        /// animation and 0.75 + 0.4 = 1.15 units per second before any SpeedModification.
        /// </summary>
        public float speedFactor = 0.2f;

        /// <summary>
        /// Vertical gap to the player beyond which CheckDistance moves the boss; setDistance is the
        /// gap it is moved to.
        /// </summary>
        [Space(10)]
        public float maxDistance = 5f;
        [Information("If max distance, set to this distance.", InformationAttribute.InformationType.Info, false)]
        public float setDistance = 4f;
    }
    [System.Serializable]
    public class TimeSetting {

        /// <summary>
        /// Seconds before the first walk once the intro dialog has closed.
        /// </summary>
        public float waitAfterIntro = 1f;

        [Space(10)]
        public float DizzyTime = 1f;
        public float WaitTime = 5f;
    }

    #endregion
    // -------------------------------------------------------------------------
    // inspector
    // -------------------------------------------------------------------------
    #region members

    public MovementSetting m_movementSetting;
    public TimeSetting m_settings;

    [Space(10)]
    public ParticleSystem m_bossExplode;
    /// <summary>
    /// Camera offset used while the camera follows the dying boss.
    /// </summary>
    public Vector3 m_newOffset;
    /// <summary>
    /// Turned on when WaitForAction starts a walk, and off when it starts Wait or Hurt and at
    /// death.
    /// </summary>
    public GameObject m_groundFX;

    // -------------------------------------------------------------------------
    // private
    // -------------------------------------------------------------------------
    CameraController m_camController;
    CDralaviaHealtSpitefulSpider m_health;

    /// <summary>
    /// m_lastState is what SwitchState compares against to detect a real change; m_nextState is
    /// what WaitForAction switches to once the current wait has elapsed.
    /// </summary>
    BossState m_curState;
    BossState m_lastState;
    BossState m_nextState;
    WaitState m_waitState;

    private bool m_canMove;                     // wait schaltet an und aus

    /// <summary>
    /// Number of counted potion hits; scales both movement and animation speed.
    /// </summary>
    private int m_hurtCount;

    /// <summary>
    /// Index into movePoints of the point currently being walked to.
    /// </summary>
    private int m_pathIdx;

    private float m_moveSpeed;
    /// <summary>
    /// Sum of all SpeedModification calls, added on top of the computed move speed.
    /// </summary>
    private float m_speedModification;

    /// <summary>
    /// Handle returned when the walk ambience starts; Wait and Hurt zero its FadeValue, and
    /// StopSound drops it.
    /// </summary>
    private CCategorizedAudio m_spiderAmbience;

    /// <summary>
    /// Every CiasPlaySoundWithAnimation found in the scene at Start, silenced by StopAxes when the
    /// death animation begins.
    /// </summary>
    private CiasPlaySoundWithAnimation[] animSounds;

    /// <summary>
    /// Seconds spent in the current state; SwitchState resets it on each real state change.
    /// </summary>
    private float m_waitTimer;
    /// <summary>
    /// Time.time before which the death animation may not start; IsDie sets it to one second after
    /// the kill.
    /// </summary>
    private float m_wait = 1f;
    /// <summary>
    /// Keeps the second stage of IsDie to a single run.
    /// </summary>
    private bool m_once = true;

    #endregion
    // -------------------------------------------------------------------------
    // methods
    // -------------------------------------------------------------------------

    protected override void SetConfigData() {
        // Difficulty 1 widens both distances by the same amount, based on the original
        // maxDistance: with 5 and 4 and a factor of 0.5 both grow by 2.5, to 7.5 and 6.5.
        if ( CDralaviaGameDataManager.Instance.Difficulty == 1 ) {
            float factor = m_movementSetting.maxDistance;
            m_movementSetting.maxDistance += factor * DifficultyFactor( "BossSpiderEasyRubber" );
            m_movementSetting.setDistance += factor * DifficultyFactor( "BossSpiderEasyRubber" );
        }
    }

    protected override void Start() {
        base.Start();

        m_camController = FindObjectOfType<CameraController>();
        m_animator = GetComponentInChildren<Animator>();
        m_health = GetComponentInChildren<CDralaviaHealtSpitefulSpider>();

        m_moveSpeed = m_movementSetting.walkSpeed;

        m_waitState = WaitState.none;

        // m_lastState is still none here, so this really applies the Init walk animation.
        SwitchState( BossState.Init, BossState.none );

        // Collected once, so sound objects created later are not stopped by StopAxes.
        animSounds = FindObjectsOfType<CiasPlaySoundWithAnimation>();
    }

    protected override void Update() {

        // While the player is dead the boss does nothing else; IsPlayerDie drives the loss dialogs
        // itself.
        if ( IsPlayerDie() ) {
            return;
        }

        // Fight loop order: potion hurt check, timed state change, death check, movement, then
        // vertical catch-up.
        if ( !m_die && !m_isIntro ) {
            GetHurt( false );

            WaitForAction();

            IsDie();

            Move();

            CheckDistance();

        } else if ( m_die ) {
            // After death only IsDie runs; its second check calls Move, which keeps the boss
            // walking until the end of the path.
            IsDie();
        } else {
            ShowIntro();
        }

    }

    public void GetHurt( bool _isPotion = false ) {
        if ( m_health.IsDie() || m_die ) {
            return;
        }

        // A hit counts only while the health component is dizzy, the call carries the potion flag
        // and the boss is not already in Hurt, so repeated calls while in Hurt count once.
        if ( m_health.IsDizzy() && _isPotion && m_curState != BossState.Hurt ) {
            SwitchState( BossState.Hurt, BossState.Wait );

            // Animator speed drops back to normal here and is raised again from m_hurtCount on the
            // next Walk.
            m_animator.speed = 1;
            m_canMove = false;
            m_health.ResetHurt();

            m_waitState = WaitState.Dizzy;

            // Incremented after the switch, so the higher count shows only from the next walk.
            m_hurtCount++;
        }
    }

    protected override void ShowIntro() {
        if ( m_isIntro ) {
            StopPlayer( true );

            // Second stage: the intro dialog has closed, so start the music, give control back and
            // queue the first walk after waitAfterIntro.
            if ( m_isDialogOpen && m_introDialog.IsDialogClose() ) {
                CAudioManager.Instance.PlayAndFadeIn( "lvl_Boss_theme", PlayType.music, 0f );
                CAudioManager.Instance.PlayAndFadeIn( "lvl_Boss_ambience", PlayType.music, 0f );

                m_isDialogOpen = false;
                StopPlayer( false );

                m_isIntro = false;
                m_player.BehaviorState.InBossFight = true;
                // The boss is already in Wait here, so SwitchState only records Walk as next and
                // leaves timer and m_waitState alone; both are set by hand below.
                SwitchState( BossState.Wait, BossState.Walk );
                m_waitState = WaitState.AfterIntro;
                m_waitTimer = 0;

                if ( m_camController ) {
                    m_camController.CameraOffset.y = 1;
                }

            } else if ( !m_isDialogOpen && Vector3.Distance( transform.position, m_movementSetting.introPosition.position ) < 0.1f ) {
                // At the intro position the boss stops and opens the intro dialog once, guarded by
                // m_isDialogOpen.
                SwitchState( BossState.Wait, BossState.none );

                m_introDialog.OpenDialog( false );
                m_isDialogOpen = true;
            } else if ( !m_isDialogOpen ) {
                // Moves to the intro position at 2 units per second, independent of walkSpeed.
                float step = 2f * Time.deltaTime;
                transform.position = Vector3.MoveTowards( transform.position, m_movementSetting.introPosition.position, step );
            }

        }
    }

    private void CheckDistance() {
        // Skipped while the camera is within 0.15 units of the boss vertically.
        if ( Mathf.Abs( Camera.main.transform.position.y - transform.position.y ) < 0.15f ) {
            return;
        }

        // Example: player at y 20, boss at y 12, maxDistance 5: the gap of 8 exceeds 5, so the
        // boss jumps to y 20 - 4 = 16.
        if ( Mathf.Abs( m_player.transform.position.y - transform.position.y ) > m_movementSetting.maxDistance ) {
            Vector3 newPos = transform.position;
            newPos.y = m_player.transform.position.y - m_movementSetting.setDistance;

            transform.position = newPos;
        }
    }

    protected override bool IsPlayerDie() {
        PlayerDie();
        if ( m_loose ) {
            CameraController cam = FindObjectOfType<CameraController>();

            if ( cam ) {
                cam.enabled = false;
            }
            // The first frame of the loss finds m_isDialogOpen false, so cleanup and the try
            // counter run once.
            if ( !m_isDialogOpen ) {
                StopSound();
                InputManager.Instance.StopVibra();

                CDralaviaSeasonManager.Instance.SetSeason( CDralaviaSeasonManager.Instance.SeasonA );

                m_isDialogOpen = true;
                m_playerDieDialog.OpenDialogAfterSec( 1f );

                // The counted tries feed CheckTry.
                CDralaviaGameDataManager.Instance.BossSpiderTries++;

            } else if ( m_playerDieDialog.IsDialogClose() && m_showHint ) {
                // The hint dialog shows once, after the death dialog closes, and only if
                // m_showHint is set.
                m_isDialogOpen = true;
                m_showHint = false;
                m_hintDialog.OpenHintDialog( 2 );

            } else if ( m_playerDieDialog.IsDialogClose() && m_hintDialog.IsDialogClose() ) {
                // With both dialogs closed, leave for the map of the current scene's logic.
                GoToMap( CLogicManager.Instance.GetLogicBySceneName( SceneManager.GetActiveScene().name ) );
            }
            // Puts the boss into Wait with no next state, stopping its walk animation and
            // movement.
            SwitchState( BossState.Wait, BossState.none );

            return true;
        }

        return false;
    }

    /// <summary>
    /// Always stores both values, even when the state is unchanged, so the next state can be
    /// rescheduled without resetting the timer.
    /// </summary>
    private void SwitchState( BossState _newState, BossState _nextState ) {
        m_curState = _newState;
        m_nextState = _nextState;
        SwitchState();
    }

    /// <summary>
    /// Clears all state bools so each state starts from a neutral animator.
    /// </summary>
    private void ResetAnimation() {
        m_animator.SetBool( CDralaviaAnimationStrings.WalkHash, false );
        m_animator.SetBool( CDralaviaAnimationStrings.HurtHash, false );
        m_animator.SetBool( CDralaviaAnimationStrings.DeadHash, false );
        m_animator.SetBool( CDralaviaAnimationStrings.GetHitHash, false );
    }

    protected override void SwitchState() {
        // Repeated calls with the current state skip all setup and keep m_waitTimer running.
        if ( m_curState != m_lastState ) {
            ResetAnimation();
            switch ( m_curState ) {
                case BossState.Wait:
                    if(m_spiderAmbience) {
                        m_spiderAmbience.FadeValue = 0;
                    }

                    m_waitState = WaitState.Wait;

                    // Coming from Hurt keeps the hurt pose during the following wait.
                    if ( m_lastState == BossState.Hurt ) {
                        m_animator.SetBool( CDralaviaAnimationStrings.HurtHash, true );
                    }

                    m_canMove = false;

                    break;

                case BossState.Walk:
                    m_animator.SetBool( CDralaviaAnimationStrings.WalkHash, true );
                    m_canMove = true;
                    m_spiderAmbience = CAudioManager.Instance.PlayAndFadeIn( "sfx_boss_spider_ambience", PlayType.music, 0 );

                    // e.g. three hits with speedFactor 0.2 play the walk at 1.6x.
                    m_animator.speed = 1 + ( m_hurtCount * m_movementSetting.speedFactor );

                    break;

                case BossState.Hurt:
                    if ( m_spiderAmbience ) {
                        m_spiderAmbience.FadeValue = 0;
                    }
                    m_animator.SetTrigger( CDralaviaAnimationStrings.GetHitHash );
                    m_animator.SetBool( CDralaviaAnimationStrings.HurtHash, true );

                    m_waitState = WaitState.Dizzy;
                    m_canMove = false;

                    break;

                // Used only from Start; it shows the walk animation without touching ambience or
                // ground effects.
                case BossState.Init:
                    m_animator.SetBool( CDralaviaAnimationStrings.WalkHash, true );
                    m_canMove = true;
                    break;
            }

            m_lastState = m_curState;
            // Resetting here means each real state change starts its wait from zero.
            m_waitTimer = 0f;
        }
    }

    private void WaitForAction() {
        // The duration is read from m_waitState every frame, so changing m_waitState mid-phase
        // changes when the next state fires.
        float wait = GetCurrentWaitTime();

        m_waitTimer += Time.deltaTime;

        // Nothing happens when m_nextState is none or Init; a walk leaves none as next, so walking
        // continues until a hit or death.
        if ( m_waitTimer >= wait ) {

            switch ( m_nextState ) {
                case BossState.Wait:
                    // Wait always queues Walk, so after each potion hit the cycle runs Hurt, then
                    // Wait, then Walk.
                    SwitchState( BossState.Wait, BossState.Walk );
                    if ( m_groundFX.activeSelf ) {
                        m_groundFX.SetActive( false );
                    }
                    InputManager.Instance.StopVibra();
                    break;

                case BossState.Walk:
                    SwitchState( BossState.Walk, BossState.none );
                    if ( !m_groundFX.activeSelf ) {
                        m_groundFX.SetActive( true );
                    }
                    break;

                case BossState.Hurt:
                    SwitchState( BossState.Hurt, BossState.Wait );
                    if ( m_groundFX.activeSelf ) {
                        m_groundFX.SetActive( false );
                    }
                    InputManager.Instance.StopVibra();
                    break;
            }
        }
    }

    private float GetCurrentWaitTime() {
        // States without a setting give 0, so a pending next state fires at once.
        float wait = 0;

        switch ( m_waitState ) {
            case WaitState.AfterIntro:
                wait = m_settings.waitAfterIntro;
                break;

            case WaitState.Dizzy:
                wait = m_settings.DizzyTime;
                break;

            case WaitState.Wait:
                wait = m_settings.WaitTime;
                break;
        }

        return wait;
    }

    protected override void IsDie() {

        // First stage, on the frame health reports death: stop hits, show the explosion, point the
        // camera at the boss and keep it walking.
        if ( m_health.IsDie() && !m_die ) {

            InputManager.Instance.StopVibra();
            m_groundFX.SetActive( false );
            m_die = true;
            m_bossExplode.Play();
            m_health.WhiteFlicker( 30 );

            if ( GetComponentInChildren<RuntimeAnimatedColliderSwitch>() ) {
                GetComponentInChildren<RuntimeAnimatedColliderSwitch>().enabled = false;
            }

            // All child Collider2D components are disabled, so the dead boss has no 2D collisions.
            var collider = transform.GetComponentsInChildren<Collider2D>();
            foreach ( var c in collider ) {
                c.enabled = false;
            }

            m_camController.CameraOffset = m_newOffset;
            m_wait = Time.time + 1f;
            m_camController.ChangeTarget( transform );
            m_canMove = true;
            // Walk with Wait queued; the Wait never fires, because Update no longer calls
            // WaitForAction once m_die is set.
            SwitchState( BossState.Walk, BossState.Wait );

        } else if ( m_once && m_health.IsDie() && m_die && !Move() && m_wait < Time.time ) {
            // Runs once, after at least one second and only when Move reports the end of the death
            // walk; Move is called inside the condition, so evaluating it is what moves the boss
            // each frame until then.
            m_once = false;
            m_canMove = false;
            m_player.BehaviorState.InBossFight = false;
            m_animator.SetBool( CDralaviaAnimationStrings.DeadHash, true );

            CAudioManager.Instance.Stop( "sfx_boss_spider_onscreen_01" );
            CAudioManager.Instance.Stop( "sfx_boss_spider_onscreen_00" );

            StopAxes();

            StartCoroutine( PlayDieSound() );

            if ( InputManager.Instance ) {
                InputManager.Instance.StartVibra( 0.4f );
            }

            StopPlayer( true );

            m_health.DieFlicker( 20 );

            StartCoroutine( Die() );


            if ( CDralaviaAchievementManager.Instance != null ) {
                CDralaviaAchievementManager.Instance.CheckBoss( 2 );
            }

        }
    }

    protected override IEnumerator Die() {
        yield return new WaitForSeconds( m_explosionTime );

        var col = m_whiteFade.color;
        // Alpha rises 0.01 per step with 0.015 s waits, about 100 steps, so the whiteout takes at
        // least 1.5 s.
        while ( col.a < 1 ) {
            col.a += 0.01f;
            m_whiteFade.color = col;

            yield return new WaitForSeconds( 0.015f );
        }

        if ( m_barkItem ) {
            m_barkItem.gameObject.SetActive( true );
        }

        StopSound();

        if( InputManager.Instance ) {
            InputManager.Instance.StopVibra();
        }

        yield return new WaitForSeconds( 0.3f );

        // The first child's SpriteRenderer object is hidden while the screen is white.
        var sr = transform.GetChild( 0 ).GetComponent<SpriteRenderer>();
        sr.gameObject.SetActive( false );

        var partic = transform.GetComponentsInChildren<ParticleSystem>();
        foreach ( var p in partic ) {
            p.Stop();
        }

        // The camera goes back to the player and the season is reset before the fade out.
        m_camController.ChangeTarget( m_player.transform );
        CDralaviaSeasonManager.Instance.SetSeason( CDralaviaSeasonManager.Instance.SeasonA );

        yield return new WaitForSeconds( 0.5f );

        CDralaviaAudioMixer.Instance.SwitchSnapshot( "ingame", 0.1f );
        CAudioManager.Instance.PlayAndFadeIn( "sfx_bark_loop_00", PlayType.music, 0f );

        // Fades out by 0.02 per step, about 50 steps; the 0.001 s wait resumes on the next frame
        // at the earliest.
        while ( col.a > 0 ) {
            col.a -= 0.02f;
            m_whiteFade.color = col;

            yield return new WaitForSeconds( 0.001f );
        }
        StopPlayer( false );

        yield return new WaitForSeconds( 0.2f );

        // Destroyed only after the player has been released.
        Destroy( gameObject );
    }

    private bool Move() {
        // Returns true when not allowed to move, which IsDie reads as not yet at the end.
        if ( !m_canMove ) {
            return true;
        }

        Vector3 point = GetCurrentMovePoint();

        // Recomputed every frame: walkSpeed plus speedFactor per hit plus the accumulated
        // modification.
        m_moveSpeed = m_movementSetting.walkSpeed + ( m_hurtCount * m_movementSetting.speedFactor ) + m_speedModification;
        float speedStep = m_moveSpeed * Time.deltaTime;

        transform.position = Vector3.MoveTowards( transform.position, point, speedStep );

        // && binds tighter than ||: false means within 0.2 of movePoints[0] while the index is 0,
        // or heading for index 1 after death.
        if ( Vector3.Distance( transform.position, point ) < 0.2f && m_pathIdx == 0 || m_pathIdx == 1 && m_die ) {
            return false;
        }

        return true;
    }

    private Vector3 GetCurrentMovePoint() {
        // Advances once within 0.1 of the current target and wraps past the end; Move's wider 0.2
        // test near point 0 is met before this advance.
        var point = m_movementSetting.movePoints[m_pathIdx].position;
        if ( Vector3.Distance( transform.position, point ) < 0.1f ) {
            m_pathIdx++;
            if ( m_pathIdx >= m_movementSetting.movePoints.Length ) {
                m_pathIdx = 0;
            }
        }

        return m_movementSetting.movePoints[m_pathIdx].position;
    }

    public void SpeedModification( float _speedMod ) {
        // Accumulates, so two calls of 0.5 add 1.0 to the move speed until an opposite value is
        // passed.
        m_speedModification += _speedMod;
    }

    protected override bool CheckTry() {
        // e.g. with a stored value of 3, this turns true after two counted losses: 2 + 1 >= 3.
        return CDralaviaGameDataManager.Instance.BossSpiderTries + 1 >= CStaticDataManager.Instance.GetInt( "3_3SSTutorial" );
    }

    protected override void StopSound() {
        if ( InputManager.Instance ) {
            InputManager.Instance.StopVibra();
        }

        if( CAudioManager.Instance != null ) {
            CAudioManager.Instance.Stop( "lvl_Boss_theme" );
            CAudioManager.Instance.Stop( "lvl_Boss_ambience" );
            CAudioManager.Instance.Stop( "sfx_boss_spider_ambience_00" );
            CAudioManager.Instance.Stop( "sfx_boss_spider_onscreen_01" );
            CAudioManager.Instance.Stop( "sfx_boss_spider_onscreen_00" );
            CAudioManager.Instance.Stop( "sfx_boss_die_00" );
        }

        // Dropping the handle means later Wait or Hurt switches leave the ambience alone until the
        // next Walk plays it again.
        m_spiderAmbience = null;
    }

    public bool IsWalking() {
        // Only Walk counts; Init does not, though it plays the walk animation.
        return m_curState == BossState.Walk;
    }

    public void StopAxes() {
        foreach ( var sound in animSounds ) {
            sound.StopSound();
        }
    }
}
