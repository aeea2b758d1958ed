/*
 * Runs a two-phase frog boss fight as a per-frame state machine. Update calls the state handlers
 * in a fixed order. SwitchState runs one-time entry actions whenever m_curState differs from
 * m_lastState. WaitForAction, Shock, the attack handlers and Jump each act only in their own state
 * and hand control on by writing m_curState and m_nextState. In phase 1 the frog hops along the
 * children of a transform on a precomputed Bézier curve, re-entering from a random end, and does a
 * tongue attack after the first counted landing of each pass; only during that attack can it take
 * damage. After the health component reports phase 2, it keeps jumping until that landing and then
 * loops wiggle attacks that throw polliwogs, while a Shock state interrupts any wait when the
 * player comes close.
 */
using System.Collections;
using System.Collections.Generic;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using UnityEngine;
using UnityEngine.SceneManagement;

public class CDralaviaEnemyFuriousFrog : CDralaviaEnemyBoss {

	/// <summary>
	/// Inspector-tuned jump values plus runtime bookkeeping; the hidden fields are overwritten by
	/// SelectNextJumpPoint, ChangeDirection and CalculateCurveJump.
	/// </summary>
	[System.Serializable]
	public class FrogJumpSetting
	{
        /// <summary>
        /// Parent whose children are the landing spots, addressed by child index through
        /// m_curPosition and m_nextPosition; ChangeDirection uses child 3, so at least four
        /// children are expected.
        /// </summary>
        public Transform m_jumpPositions;
        [HideInInspector]
        public int m_curPosition = 0;
        [HideInInspector]
        public int m_nextPosition = 0;
        /// <summary>
        /// Sampled path from child m_curPosition to child m_nextPosition, rebuilt at every jump
        /// start; Jump walks it point by point via m_curCurvePoint.
        /// </summary>
        [HideInInspector]
        public Vector3[] m_curvePoints;

        /// <summary>
        /// Units per second along the curve, applied through Vector3.MoveTowards.
        /// </summary>
        public float m_jumpSpeed = 10f;
        /// <summary>
        /// Height of the Bézier control point above the start; for spots at equal height the apex
        /// is only half of it, e.g. 6 gives a 3-unit rise.
        /// </summary>
        public float m_jumpHeight = 6f;
        public float m_waitToFirstJump = 2f;
        public float m_waitToJump = .5f;
        /// <summary>
        /// Seconds between the Jump entry actions and the start of movement, so the take-off
        /// animation plays before the frog moves.
        /// </summary>
        public float m_jumpDelay = .6f;
        /// <summary>
        /// Number of curve segments; the path gets one more point than this, and the value is used
        /// as a divisor, so it must be at least 1.
        /// </summary>
        public int m_curveAccuracy = 25;

        /// <summary>
        /// True until the first Jump frame; while set, SelectNextJumpPoint restarts from child 0
        /// toward child 1 instead of stepping.
        /// </summary>
        [HideInInspector]
        public bool m_isFirsJump = true;
        /// <summary>
        /// True when the frog moves toward higher child indices (scale x 1), false toward lower
        /// ones (scale x -1).
        /// </summary>
        [HideInInspector]
        public bool m_jumpLeft = true;
    }

    [System.Serializable]
    public class FrogAttackSetting
    {
        /// <summary>
        /// Enabled only while in the Shock state.
        /// </summary>
        public CircleCollider2D m_shockCol;
        public Transform m_tounge;

        [Space(10)]
        public Transform m_poliwogSpawnPos;
        public GameObject m_prefabPolliwog;

        /// <summary>
        /// Player distance below which a wait turns into Shock and above which Shock turns back
        /// into a wait.
        /// </summary>
        public float m_shockDistance = 3f;

        [Space(10)]
        public float m_toungeDelay = .5f;
        /// <summary>
        /// Animator speed of the tongue; the attack ends when its clip reaches normalized time 1,
        /// so larger values end it sooner.
        /// </summary>
        public float m_toungeSpeed = .5f;

        /// <summary>
        /// Polliwogs thrown per wiggle attack, also the count handed to the spawner when an attack
        /// ends normally.
        /// </summary>
        public int m_wiggleCount = 6;
        /// <summary>
        /// Seconds of wiggle animation before the first throw.
        /// </summary>
        public float m_wiggleDelay = 1f;
        /// <summary>
        /// Wait before each wiggle attack after the first.
        /// </summary>
        public float m_wiggleInterval = 6f;
        /// <summary>
        /// Wait before the first wiggle attack of phase 2.
        /// </summary>
        public float m_firstWiggleTime = 1f;
    }

    /// <summary>
    /// Init only places the frog once; SwitchState skips Shock, so Shock has no entry actions.
    /// </summary>
    private enum BossState {none, Jump, Wait, JumpAttack, ToungeAttack, Shock, Wiggle, Init}

    public FrogJumpSetting m_jumpSetting;
    public FrogAttackSetting m_attackSetting;

    private float m_startTime = 0f;
    private BossState m_curState;
    /// <summary>
    /// State whose entry actions SwitchState ran last; Start seeds it with Wait so that Init
    /// differs and runs.
    /// </summary>
    private BossState m_lastState;
    /// <summary>
    /// State that WaitForAction enters once the wait time has passed.
    /// </summary>
    private BossState m_nextState;

    private CDralaviaHealthFuriousFrog m_health;
    /// <summary>
    /// Landings counted by JumpComplete since the last direction change; the value 1 triggers the
    /// intro dialog and the tongue or wiggle attack.
    /// </summary>
    private int m_jumpCount = 0;

    private bool m_isFirstWiggle = true;
    /// <summary>
    /// Set when the intro dialog closes and cleared by CheckPhase, which then sets m_goToPhase2
    /// until JumpComplete switches to wiggles.
    /// </summary>
    private bool m_isPhase1 = false;
    private bool m_goToPhase1 = false;
    private bool m_goToPhase2 = false;

    private CDralaviaPolliwogSpawn m_spawner;

    /// <summary>
    /// Seconds spent in Wait, compared against the wait length in WaitForAction.
    /// </summary>
    private float m_waitTimer = 0f;

    private int m_wiggleCount = 0;
    private float m_wiggleShootTime = 0f;
    /// <summary>
    /// Base gap between throws; each gap is random between this and twice this, so 0.2 to 0.4 s.
    /// </summary>
    private float m_wiggleShootDelay = .2f;
    /// <summary>
    /// Time until which an attack only plays its wind-up animation.
    /// </summary>
    private float m_waitAttackDelay;
    /// <summary>
    /// True while an attack is under way; the handlers clear it when done and leave the state on
    /// the next call.
    /// </summary>
    private bool m_attackStart = false;

    private int m_curCurvePoint = 0;
    /// <summary>
    /// Time at which movement of the current jump may begin.
    /// </summary>
    private float m_waitJumpAnim = 0f;
    /// <summary>
    /// Blocks a new hit reaction while GetHurt is still running.
    /// </summary>
    private bool m_getHit = false;

    protected override void SetConfigData()
    {
        // On difficulty 1 the tongue animation is sped up by a data-driven factor, e.g. speed 0.5
        // with factor 0.2 becomes 0.6.
        if (CDralaviaGameDataManager.Instance.Difficulty == 1)
            m_attackSetting.m_toungeSpeed += m_attackSetting.m_toungeSpeed * DifficultyFactor("BossFrogEasyTongue");
    }

    protected override void Start()
    {
        base.Start();

        // Cache references
        m_spawner = FindObjectOfType<CDralaviaPolliwogSpawn>();
        m_animator = GetComponentInChildren<Animator>();
        m_health = GetComponentInChildren<CDralaviaHealthFuriousFrog>();
        // Starting in Init with m_lastState at Wait makes the first SwitchState call place the
        // frog on child 0 and queue a jump.
        m_curState = BossState.Init;
        m_lastState = BossState.Wait;

        // Disable components
        m_attackSetting.m_shockCol.enabled = false;
    }

    protected override void Update()
    {
        base.Update();

        if (IsPlayerDie())
            return;

        // Hit reactions play only outside phase 1 and at most once per 0.5 s through m_getHit.
        if (!m_die && !m_isIntro)
        {
            // Get hit by player
            if (m_health.GetHurt() && !m_isPhase1 && !m_getHit)
                StartCoroutine(GetHurt());

            // maschine
            SwitchState();

            // shock
            Shock();

            // tongue attack
            ToungeAttack();

            // wait between/before our attacks
            WaitForAction();

            // jumps
            if(m_isPhase1 || m_goToPhase2)
                Jump();

            CheckPhase();
            WiggleAttack();

            IsDie();
        }

        ShowIntro();
    }

    /// <summary>
    /// Returns true to stop Update once the player has lost, after resetting the animator to idle.
    /// The first such call stops sounds, restores SeasonA, opens the death dialog after 1 s and
    /// counts a try. Later calls show the hint dialog once, then leave for the map when both
    /// dialogs are closed.
    /// </summary>
    protected override bool IsPlayerDie()
    {
        PlayerDie();
        if (m_loose)
        {
            // Returning false keeps Update running the handlers, so a jump or tongue attack
            // finishes and ends in Wait before the frog idles.
            if (m_curState == BossState.Jump || m_curState == BossState.ToungeAttack)
                return false;

            m_animator.SetBool("Wait", true);
            m_animator.SetBool("Shock", false);
            m_animator.SetBool("Jump", false);
            m_animator.SetBool("ToungeAttack", false);
            m_animator.SetBool("Wiggle", false);
            m_animator.SetInteger("TalkID", -1);
            if (!m_isDialogOpen)
            {
                StopSound();

                CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Instance.SeasonA);

                m_isDialogOpen = true;
                m_playerDieDialog.OpenDialogAfterSec(1f, false);

                CDralaviaGameDataManager.Instance.BossFrogTries++;
            }
            else if (m_playerDieDialog.IsDialogClose() && m_showHint)
            {
                m_isDialogOpen = true;
                m_showHint = false;
                m_hintDialog.OpenHintDialog(0);
            }
            else if (m_playerDieDialog.IsDialogClose() && m_hintDialog.IsDialogClose())
            {
                GoToMap(CLogicManager.Instance.GetLogicBySceneName(SceneManager.GetActiveScene().name));
            }
            return true;
        }
        return false;
    }

    /// <summary>
    /// During the intro the frog makes its first hop with the player frozen. Once that landing
    /// raises m_jumpCount to 1, the intro dialog opens; closing it starts phase 1, sets the boss
    /// flag on the player and starts the music.
    /// </summary>
    protected override void ShowIntro()
    {
        if (m_isIntro)
        {
            // stopPlayer
            StopPlayer(true);

            // activate
            SwitchState();

            // wait for animation --> show dialog
            if (m_jumpCount == 1 && !m_goToPhase1)
            {
                // m_isDialogOpen tells waiting for the open dialog apart from not having opened it
                // yet.
                if (m_isDialogOpen && m_introDialog.IsDialogClose())
                {
                    m_isDialogOpen = false;
                    StopPlayer(false);
                    m_isIntro = false;
                    m_isPhase1 = true;
                    m_player.BehaviorState.InBossFight = true;
                    CAudioManager.Instance.PlayAndFadeIn("lvl_Boss_theme", PlayType.bgm);
                    CAudioManager.Instance.PlayAndFadeIn("lvl_Boss_ambience", PlayType.bgm);
                }
                else if (!m_isDialogOpen)
                {
                    m_introDialog.OpenDialogAfterSec(1f, false);
                    m_isDialogOpen = true;
                }
                return;
            }

            WaitForAction();
            Jump();
        }
    }

    private void CheckPhase()
    {
        // Phase 2 can begin only from phase 1; m_goToPhase2 keeps jumps and tongue attacks running
        // until JumpComplete moves on to wiggles.
        if (m_isPhase1 && m_health.GetPhase() == 2)
        {
            m_isPhase1 = false;
            m_goToPhase2 = true;
        }
    }

    protected override void SwitchState()
    {
        // Entry actions run once per change of m_curState. Shock is never recorded in m_lastState,
        // so Wait to Shock and back reruns no Wait entry and the wait timer keeps its value.
        if (m_curState != m_lastState && m_curState != BossState.Shock)
        {
            switch (m_curState)
            {
                case BossState.Jump:

                    SelectNextJumpPoint();
                    m_animator.SetBool("Jump", true);
                    m_animator.SetBool("Wait", false);

                    //start curves
                    m_curCurvePoint = 0;
                    m_waitJumpAnim = Time.time + m_jumpSetting.m_jumpDelay;

                    break;

                case BossState.Wait:
                    m_animator.SetBool("Jump", false);
                    m_animator.SetBool("Wait", true);

                    // After a tongue attack m_jumpCount is 1, so WaitForAction waits
                    // m_waitToFirstJump; starting the timer at m_waitToJump makes the next phase 1
                    // jump come after 2 - 0.5 = 1.5 s with the defaults.
                    if (m_lastState == BossState.ToungeAttack)
                        m_waitTimer = m_jumpSetting.m_waitToJump;
                    else if(m_lastState != BossState.Shock)
                        m_waitTimer = 0f;
                    break;

                case BossState.ToungeAttack:
                    m_animator.SetBool("Jump", false);
                    m_animator.SetBool("Wait", false);

                    m_waitAttackDelay = Time.time + m_attackSetting.m_toungeDelay;

                    m_health.CanGetDamage(true);
                    m_health.SetCanFlicker(true);
                    m_attackStart = true;
                    // Called right away so the attack's animator flags are set on the entry frame.
                    ToungeAttack();
                    break;

                case BossState.Wiggle:

                    m_waitAttackDelay = Time.time + m_attackSetting.m_wiggleDelay;
                    m_attackStart = true;
                    m_waitTimer = 0f;

                    m_animator.SetBool("Wiggle", true);
                    CAudioManager.Instance.PlayAndFadeIn("sfx_boss_frog_egg_wiggle_00", PlayType.worldsfx);
                    break;

                case BossState.Init:
                    // SelectNextJumpPoint changes m_curState to Wait here, so the line below
                    // records Wait and no Wait entry follows.
                    SelectNextJumpPoint();
                    break;

            }
            m_lastState = m_curState;
        }
    }

    /// <summary>
    /// Counts time in Wait and, once the wait for the queued m_nextState has passed, switches to
    /// it. In phase 1 the wait is m_waitToFirstJump while m_jumpCount is at most 1, else
    /// m_waitToJump. Outside phase 1 the first wiggle waits m_firstWiggleTime, later ones
    /// m_wiggleInterval, and anything else 1 s.
    /// </summary>
    private void WaitForAction()
    {
        if (m_curState != BossState.Wait)
            return;

        float time = 1f;
        if (m_isPhase1)
        {
            time = m_jumpSetting.m_waitToJump;
            time = (m_jumpCount > 1) ? m_jumpSetting.m_waitToJump : m_jumpSetting.m_waitToFirstJump;
        }
        else if (!m_isPhase1 && m_nextState == BossState.Wiggle && m_isFirstWiggle)
        {    
            time = m_attackSetting.m_firstWiggleTime;
        }
        else if (!m_isPhase1 && m_nextState == BossState.Wiggle)
        {
            time = m_attackSetting.m_wiggleInterval;
        }

        m_waitTimer += Time.deltaTime;

        if (m_isPhase1 && m_waitTimer >= time || !m_isPhase1 && m_waitTimer >= time)
        {

            switch (m_nextState)
            {
                case BossState.Jump:
                    m_startTime = Time.time;
                    m_curState = BossState.Jump;
                    CAudioManager.Instance.PlayAndFadeIn("sfx_boss_frog_jump_00", PlayType.worldsfx);
                    break;

                case BossState.ToungeAttack:
                    m_startTime = Time.time;
                    m_curState = BossState.ToungeAttack;
                    break;

                case BossState.Wiggle:
                    // The extra 0.01 s holds WiggleAttack back for the rest of this frame, so the
                    // Wiggle entry in SwitchState runs before the attack acts.
                    m_startTime = Time.time + .01f;
                    m_curState = BossState.Wiggle;
                    m_waitTimer = 0f;
                    m_isFirstWiggle = false;
                    break;
            }
        }
    }

    private void Shock()
    {
        // Shock starts only from Wait and always returns to Wait, using the same distance both
        // ways; the collider is on only in between.
        if (m_curState == BossState.Wait)
        {
            if (Vector3.Distance(m_player.transform.position, transform.position) < m_attackSetting.m_shockDistance)
            {
                CAudioManager.Instance.PlayAndFadeIn("sfx_boss_frog_electricity", PlayType.worldsfx);
                m_animator.SetBool("Shock", true);
                m_curState = BossState.Shock;
                m_attackSetting.m_shockCol.enabled = true;

                // virboTime
                InputManager.Instance.StartVibraTime(1f, .5f);
            }
        }
        else if (m_curState == BossState.Shock)
        {
            if (Vector3.Distance(m_player.transform.position, transform.position) > m_attackSetting.m_shockDistance)
            {
                m_animator.SetBool("Shock", false);
                m_curState = BossState.Wait;
                m_attackSetting.m_shockCol.enabled = false;
            }
        }
        

    }

    #region Attack

    /// <summary>
    /// Plays the wind-up for m_wiggleDelay, then throws polliwogs one at a time up to
    /// m_wiggleCount, hands the configured count to the scene spawner and returns to Wait with
    /// another wiggle queued. If the season is SeasonB at any point, the attack stops at once and
    /// only the throws made so far go to the spawner.
    /// </summary>
    private void WiggleAttack()
    {
        if (m_curState != BossState.Wiggle || m_isPhase1)
            return;

        if (Time.time < m_startTime)
            return;

        if (CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Instance.SeasonB))
        {
            m_animator.SetBool("Wait", true);
            m_animator.SetBool("Wiggle", false);
            m_curState = BossState.Wait;
            m_nextState = BossState.Wiggle;
            m_waitTimer = 0f;

            if (m_spawner != null && m_wiggleCount > 0)
                m_spawner.DoSpawn(m_wiggleCount, Vector3.zero);

            m_wiggleCount = 0;

            CAudioManager.Instance.Stop("sfx_boss_frog_egg_wiggle_00");
        }
        else
        {
            m_animator.SetBool("Wait", false);
            m_animator.SetBool("Wiggle", true);

            // During the wind-up the throw counter and the first throw time are reset every frame,
            // so throwing starts as soon as the delay ends.
            if (Time.time < m_waitAttackDelay)
            {
                m_startTime = Time.time;
                m_wiggleCount = 0;
                m_wiggleShootTime = Time.time;
                return;
            }

            if (m_attackStart)
            {
                if (Time.time > m_wiggleShootTime)
                {
                    // spawn a polliwog
                    CAudioManager.Instance.PlayAndFadeIn("sfx_boss_frog_egg_hatch_00", PlayType.worldsfx);

                    Vector3 pos = m_attackSetting.m_poliwogSpawnPos.position;
                    // Spawn x is jittered by up to 0.5 on either side.
                    pos.x = Random.Range(pos.x - .5f, pos.x + .5f);
                    GameObject p = Instantiate(m_attackSetting.m_prefabPolliwog, pos, Quaternion.identity) as GameObject;
                    // The target is 10 units up at the frog's x, shifted 0.5 to 2.5 units toward
                    // lower x when m_jumpLeft is set and toward higher x otherwise.
                    pos = new Vector3(transform.position.x, 10f, 0f);
                    float force = (m_jumpSetting.m_jumpLeft) ? Random.Range(-2.5f, -.5f) : Random.Range(2.5f, .5f);
                    pos.x += force;
                    p.GetComponent<CDralaviaPolliwog>().Init(pos, true);

                    //set next shoot
                    m_wiggleShootTime = Time.time + Random.Range(m_wiggleShootDelay, m_wiggleShootDelay * 2);
                    m_wiggleCount++;

                    if (m_wiggleCount >= m_attackSetting.m_wiggleCount)
                    {
                        //stop attack                     
                        m_attackStart = false;
                    }
                }
            }
            else if (!m_attackStart)
            {
                // A normal end hands the full configured count to the spawner, whatever
                // m_wiggleCount reached.
                if (m_spawner != null)
                    m_spawner.DoSpawn(m_attackSetting.m_wiggleCount, Vector3.zero);
                m_wiggleCount = 0;

                m_curState = BossState.Wait;
                m_nextState = BossState.Wiggle;
                m_waitTimer = 0f;
                m_animator.SetBool("Wiggle", false);
            }
        }
    }

    /// <summary>
    /// Waits m_toungeDelay with the attack animation, then shows the tongue and plays it at
    /// m_toungeSpeed until the clip finishes. On the next call it hides the tongue, ends the damage
    /// window opened in SwitchState and queues a jump. It runs in phase 1 and while m_goToPhase2 is
    /// pending.
    /// </summary>
    private void ToungeAttack()
    {
        if (m_curState != BossState.ToungeAttack || (!m_goToPhase2 && !m_isPhase1))
            return;

        if (Time.time < m_startTime)
            return;

        m_animator.SetBool("Wait", false);
        m_animator.SetBool("ToungeAttack", true);

        if (Time.time < m_waitAttackDelay)
        {
            m_startTime = Time.time;
            return;
        }

        m_attackSetting.m_tounge.GetComponent<CDralaviaFrogTounge>().Show(true);
        if (m_attackStart)
        {
            if (m_attackSetting.m_tounge.GetComponent<Renderer>() != null)
                m_attackSetting.m_tounge.GetComponent<Renderer>().material.SetFloat("_FlickerAmount", 0f);

            Animator anim = m_attackSetting.m_tounge.GetComponent<Animator>();
            anim.speed = m_attackSetting.m_toungeSpeed; //set animation speed

            // Normalized time on layer 0 reaches 1 when the clip has played through once.
            if (anim.GetCurrentAnimatorStateInfo(0).normalizedTime >= 1f)
            {
                m_startTime =  Time.time;
                m_attackStart = false;
            }
        }
        else if (!m_attackStart)
        {
            m_attackSetting.m_tounge.GetComponent<CDralaviaFrogTounge>().Show(false);
            m_curState = BossState.Wait;
            m_nextState = BossState.Jump;
            m_waitTimer = 0f;
            m_animator.SetBool("ToungeAttack", false);
            // Cancels every pending Invoke on this component.
            CancelInvoke();
            StopTakeDamage();

        }
    }

    /// <summary>
    /// Closes the damage window opened at ToungeAttack entry.
    /// </summary>
    private void StopTakeDamage()
    {
        m_health.CanGetDamage(false);
        m_health.SetCanFlicker(false);
    }
    
    #endregion Attack

    #region Jump

    /// <summary>
    /// Moves along m_curvePoints only after SwitchState has run the Jump entry and m_jumpDelay has
    /// passed. A point counts as reached within 0.1 units. After the last one the frog goes to
    /// Wait, and JumpComplete runs only if the landing spot is not the end of the row, so end
    /// landings give no screen shake and no count.
    /// </summary>
    private void Jump()
    {
        if (m_curState != BossState.Jump || m_curState != m_lastState) return;
        
        // Clearing it here makes every later jump step on from the current spot.
        m_jumpSetting.m_isFirsJump = false;
     
        if (Time.time < m_waitJumpAnim)
            return;

        if (m_jumpSetting.m_curvePoints.Length >= 0)
        {
            float speed = m_jumpSetting.m_jumpSpeed * Time.deltaTime;
            transform.position = Vector3.MoveTowards(transform.position, m_jumpSetting.m_curvePoints[m_curCurvePoint], speed);

            if (Vector3.Distance(transform.position, m_jumpSetting.m_curvePoints[m_curCurvePoint]) < .1f)
            {
                m_curCurvePoint++;
                if (m_curCurvePoint >= m_jumpSetting.m_curvePoints.Length)
                {
                    // reset after all points are afterwards
                    m_curCurvePoint = 0;
                    m_curState = BossState.Wait;
                    if (m_jumpSetting.m_jumpLeft && m_jumpSetting.m_nextPosition + 1 < m_jumpSetting.m_jumpPositions.childCount)
                        JumpComplete();
                    else if (!m_jumpSetting.m_jumpLeft && m_jumpSetting.m_nextPosition - 1 >= 0)
                        JumpComplete();
                    CAudioManager.Instance.PlayAndFadeIn("sfx_boss_frog_land_00", PlayType.worldsfx);
                }
            }
        }
    }
    
    /// <summary>
    /// Shakes the camera and counts the landing. The first counted landing after a direction change
    /// queues a tongue attack, or the first wiggle once phase 2 is pending. Other landings leave
    /// m_nextState at Jump, and during the intro it only counts.
    /// </summary>
    private void JumpComplete()
    {
        CDralaviaCameraManager.Instance.StartScreenShake();
        m_jumpCount++;
        if (m_jumpCount == 1 && !m_isIntro)
        {
            if (m_goToPhase2)
            {
                m_curState = BossState.Wait;
                m_goToPhase2 = false;
                m_nextState = BossState.Wiggle;
            }
            else
            {
                m_curState = BossState.Wait;
                m_nextState = BossState.ToungeAttack;
            }
        }
    }

    /// <summary>
    /// Samples a quadratic Bézier from the current to the next spot into m_curveAccuracy + 1 points
    /// at t = i / m_curveAccuracy; with 25 that is 26 points at steps of 0.04. The control point
    /// sits at the horizontal midpoint, which both branches give, and m_jumpHeight above the start.
    /// </summary>
    private void CalculateCurveJump()
    {
        m_jumpSetting.m_curvePoints = new Vector3[m_jumpSetting.m_curveAccuracy + 1];
        for (int i = 0; i <= m_jumpSetting.m_curveAccuracy; i++)
        {
            float paremeter = (float)i / m_jumpSetting.m_curveAccuracy;
            Vector3 s = m_jumpSetting.m_jumpPositions.GetChild(m_jumpSetting.m_curPosition).position;
            Vector3 e = m_jumpSetting.m_jumpPositions.GetChild(m_jumpSetting.m_nextPosition).position;
            
            //calculate middle of curve
            float middleX;
            if (m_jumpSetting.m_jumpLeft)    middleX = e.x + (s.x - e.x) / 2;
            else                    middleX = Vector3.Lerp(s, e, 0.5f).x;

            Vector3 m = new Vector3(middleX, s.y + m_jumpSetting.m_jumpHeight, 0);
            m_jumpSetting.m_curvePoints[i] = CalculateCurveJump(s, m, e, paremeter);
        }
    }

    /// <summary>
    /// Quadratic Bézier (1-t)²·start + 2(1-t)t·control + t²·end, so t = 0 gives the start and t = 1
    /// the end.
    /// </summary>
    private Vector3 CalculateCurveJump(Vector3 _startPoint, Vector3 _heighPoint, Vector3 _endPoint, float _time)
    {
        float time = 1 - _time;
        Vector3 p = time * time * _startPoint;
        p += 2 * time * _time * _heighPoint;
        p += _time * _time * _endPoint;
        return p;
    }

    /// <summary>
    /// Picks the spots for the coming jump and rebuilds the curve. On Init or the first jump it
    /// restarts at child 0 toward child 1, and on Init it also queues that jump. Otherwise it
    /// either restarts from an end through ChangeDirection or shifts both indices one step in the
    /// current direction.
    /// </summary>
    private void SelectNextJumpPoint()
    {
        if (m_curState == BossState.Init || m_jumpSetting.m_isFirsJump)
        {
            m_jumpSetting.m_curPosition = 0;
            m_jumpSetting.m_nextPosition = 1;
            transform.position = m_jumpSetting.m_jumpPositions.GetChild(m_jumpSetting.m_curPosition).position;
            if(m_curState == BossState.Init)
            {
                //let machine switch state
                m_curState = BossState.Wait;
                m_nextState = BossState.Jump;
            }
        }
        else if (!ChangeDirection())
        {
            if (m_jumpSetting.m_jumpLeft)
            {
                m_jumpSetting.m_curPosition++;
                m_jumpSetting.m_nextPosition++;
            }
            else
            {
                m_jumpSetting.m_curPosition--;
                m_jumpSetting.m_nextPosition--;
            }
        }
        CalculateCurveJump();
    }

    /// <summary>
    /// Reports whether the next spot would pass the last child when moving up or child 0 when
    /// moving down. If so, it resets m_jumpCount, picks a random direction and teleports the frog
    /// to the matching end with the matching facing, panning the offscreen sound fully to one side.
    /// Random.Range(1, 11) yields 1 to 10, and 5 to 10 choose m_jumpLeft, so 6 in 10.
    /// </summary>
    private bool ChangeDirection()
    {
        bool changeDirection;
        if (m_jumpSetting.m_jumpLeft)
        {
            if (m_jumpSetting.m_nextPosition + 1 >= m_jumpSetting.m_jumpPositions.childCount)
                changeDirection = true;
            else
                changeDirection = false;
        }
        else
        {
            if (m_jumpSetting.m_nextPosition - 1 < 0)
                changeDirection = true;
            else
                changeDirection = false;
        }

        if (changeDirection)
        {
            CCategorizedAudio cAudio = CAudioManager.Instance.PlayAndFadeIn("sfx_boss_frog_offscreen_00", PlayType.worldsfx, 0.0f);

            m_jumpCount = 0;
            m_jumpSetting.m_jumpLeft = (Random.Range(1, 11) >= 5) ? true : false;
            //move to next position
            if (m_jumpSetting.m_jumpLeft)
            {
                m_jumpSetting.m_nextPosition = 1;
                m_jumpSetting.m_curPosition = 0;
                transform.position = m_jumpSetting.m_jumpPositions.GetChild(m_jumpSetting.m_curPosition).position;
                transform.localScale = new Vector3(1f, 1f, 1f);

                cAudio.AudioSource.panStereo = 1.0f;
            }
            else
            {
                m_jumpSetting.m_nextPosition = 2;
                m_jumpSetting.m_curPosition = 3;
                transform.position = m_jumpSetting.m_jumpPositions.GetChild(m_jumpSetting.m_curPosition).position;
                transform.localScale = new Vector3(-1f, 1f, 1f);

                cAudio.AudioSource.panStereo = -1.0f;
            }
        }

        return changeDirection;
    }

    #endregion Jump

    /// <summary>
    /// Runs the death sequence once, when health reports death. It clears the boss flag, plays the
    /// death animation, sound, vibration and particles, removes the remaining polliwogs through the
    /// spawner, freezes the player and starts Die. Then it passes BossFightProgress.NoDeath to the
    /// achievement check.
    /// </summary>
    protected override void IsDie()
    {
        if (m_health.IsDie() && !m_die)
        {
            m_die = true;
            m_player.BehaviorState.InBossFight = false;

            //animate
            m_animator.SetBool(CDralaviaAnimationStrings.DieHash, true);
            m_animator.SetTrigger(CDralaviaAnimationStrings.GetHitHash);
            StartCoroutine(PlayDieSound());

            // virboTime
            if (InputManager.Instance)
                InputManager.Instance.StartVibra(.4f);

            //effect
            transform.GetComponentInChildren<ParticleSystem>().Play();
            // destroy all left polliwogs
            m_spawner.DestroyAllPolliwogs();
            //stop
            StopPlayer(true);
            
            m_health.DieFlicker(20);
            StartCoroutine(Die());

            // trigger Achievements
            if (CDralaviaAchievementManager.Instance != null)
            {
                CDralaviaAchievementManager.Instance.CheckBoss((int)BossFightProgress.NoDeath);
            }
        }
    }

    /// <summary>
    /// Consumes the hurt flag at once and keeps m_getHit set for 0.5 s, so Update starts at most
    /// one hit reaction in that time.
    /// </summary>
    IEnumerator GetHurt()
    {
        m_getHit = true;
        m_health.ResetHurt();
        m_animator.SetTrigger(CDralaviaAnimationStrings.GetHitHash);
        CAudioManager.Instance.PlayAndFadeIn("sfx_boss_frog_hit_critical_00", PlayType.worldsfx);
        yield return new WaitForSeconds(0.5f);
        m_getHit = false;
    }

    protected override bool CheckTry()
    {
        // True when this try number (tries so far plus one) reaches the static value under that
        // key; e.g. with 3 it first holds after two failed tries.
        return (CDralaviaGameDataManager.Instance.BossFrogTries + 1 >= (int)CStaticDataManager.Instance.GetInt("1_3FFTutorial"));
    }

    protected override void StopSound()
    {
        // Vibration stops even when no audio manager exists; after that, the boss music and each
        // frog sound are stopped by name.
        if (InputManager.Instance)
            InputManager.Instance.StopVibra();

        if (CAudioManager.Instance == null)
            return;

        CAudioManager.Instance.Stop("lvl_Boss_theme");
        CAudioManager.Instance.Stop("lvl_Boss_ambience");
        CAudioManager.Instance.Stop("sfx_boss_die_00");
        CAudioManager.Instance.Stop("sfx_boss_frog_land_00");
        CAudioManager.Instance.Stop("sfx_boss_frog_offscreen_00");
        CAudioManager.Instance.Stop("sfx_boss_frog_egg_wiggle_00");
        CAudioManager.Instance.Stop("sfx_boss_frog_egg_hatch_00");
        CAudioManager.Instance.Stop("sfx_boss_frog_electricity_00");
        CAudioManager.Instance.Stop("sfx_boss_frog_jump_00");
        CAudioManager.Instance.Stop("sfx_boss_frog_egg_wiggle_00");
    }
}
