/*
 * Runs a five-stage boss fight as a frame-driven state machine. Each frame, Update lets the
 * player-death handler and the outro act first. It then either advances a pending phase change or
 * steps the attack cycle through WaitForAction, PreAttack, Attack and AfterAttack, and finally
 * drives intro dialogs. Each stage loops Wait, AttackWait and Attack: m_nextState names the step
 * WaitForAction moves to once m_waitTimer reaches GetCurrentWaitTime, and SwitchState fires
 * animations and spawns beams only when the step actually changes. Health decides when a stage
 * ends; ChangePhase then stuns the boss, drops items, switches the season and raises m_stateID,
 * while stage 5 opens with a dialog and a coroutine that empties the mana bar. On death, IsDie
 * freezes the fight and Outro chains the death and outro dialogs into Die, which fades out and
 * hands over to loading logic.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CDralaviaEnemyWitheringWitch : CDralaviaEnemyBoss
{
    /// <summary>
    /// Per-stage tuning, chosen by m_stateID 1 to 5. Stages 2 to 4 all show and poll state2's
    /// attack effect rather than their own.
    /// </summary>
    public AttackSetting m_attackSetting;
    /// <summary>
    /// Spawn layout and phase-change timing shared by all stages.
    /// </summary>
    public WitchSetting m_witchSetting;

    /// <summary>
    /// Opened by Outro once the boss-death dialog has closed; its closing starts the Die coroutine.
    /// </summary>
    public CDralaviaDialog m_outroDialog;
    /// <summary>
    /// Opened in IsDie; Outro waits for it to close before playing the death animation.
    /// </summary>
    public CDralaviaDialog m_bossDieDialog;

    [System.Serializable]
    public class WitchSetting
    {
        /// <summary>
        /// Each child is a beam column. Stages 2 and 4 pick three distinct children; stage 3 uses
        /// only the first or the last. The y of the chosen child is overwritten (0 or 8).
        /// </summary>
        public Transform m_spawnSponts;
        /// <summary>
        /// Drop columns for items. ChangePhase picks one at random for each item and keeps only its
        /// x, landing the item at height 1.6.
        /// </summary>
        public Transform[] m_ItemSpawnPoints;
        /// <summary>
        /// Each prefab is instantiated once per phase change while m_stateID is below 4.
        /// </summary>
        public GameObject[] m_spawnItems;

        /// <summary>
        /// Seconds after a phase-change hit before the boss starts rising back and enters the
        /// SwitchState step.
        /// </summary>
        public float m_hurtDelay = 1f;
        /// <summary>
        /// Extra seconds after m_hurtDelay before the next stage may begin. With 1 and 1, the stage
        /// advances no earlier than 2 s after the hit, and later if the boss is still rising.
        /// </summary>
        public float m_waitForSwitch = 1f;
    }

    [System.Serializable]
    public class AttackSetting
    {
        public State1 state1;
        public State2 state2;
        public State3 state3;
        public State4 state4;
        public State5 state5;

        /// <summary>
        /// Fields used by every stage: m_waitToAttack is the Wait-to-AttackWait pause and
        /// m_attackDelay the AttackWait-to-Attack pause, both read by GetCurrentWaitTime.
        /// m_attackSpeed is passed to the beam's start call.
        /// </summary>
        public class State
        {
            /// <summary>
            /// Toggled on while an attack winds up. For stages 2 to 4, state2's effect staying
            /// active is what keeps the Attack step running.
            /// </summary>
            public GameObject m_attackEffect;
            public GameObject m_beam;

            public float m_attackDelay = 1f;
            public float m_waitToAttack = 3f;
            public float m_attackSpeed = 1f;
        }

        [System.Serializable]
        public class State1 : State
        {
            /// <summary>
            /// Filled in Start from the boss's starting y; the stage-1 descent target and every
            /// return movement are measured from it.
            /// </summary>
            [HideInInspector]
            public float m_normalYPos;
            public Transform m_beamSpawnPoint;

            /// <summary>
            /// Fixed length of the Attack step for stage 1 only; the other stages end on beam
            /// progress instead.
            /// </summary>
            public float m_attackTime = 2f;
            /// <summary>
            /// Distance below the resting height for the stage-1 descent; with a resting y of 5 and
            /// 1.5 here, the boss stops at 3.5.
            /// </summary>
            public float m_goDownToAttack = 1f;
            /// <summary>
            /// Units per second for vertical movement, also used by MoveBackToStartPostion in every
            /// stage.
            /// </summary>
            public float m_moveSpeed = 1f;
        }

        [System.Serializable]
        public class State2 : State
        {
            /// <summary>
            /// Seconds between the three beams SpawnBeams fires, lengthened on difficulty 1 by
            /// SetConfigData.
            /// </summary>
            public float m_delayBetweenAttack = 1f;
        }

        [System.Serializable]
        public class State3 : State
        {
            /// <summary>
            /// Enabled when stage 3 begins; disabled on any phase change and in OnDisable.
            /// </summary>
            public GameObject m_windZone;
            /// <summary>
            /// Passed as the last argument of StartToWayBeam for the stage-3 beam.
            /// </summary>
            public float m_horiDelay = 2f;
        }

        /// <summary>
        /// Inherits m_delayBetweenAttack, which SpawnBeams reads when m_stateID is 4.
        /// </summary>
        [System.Serializable]
        public class State4 : State2
        {
            /// <summary>
            /// Replaces m_introDialog in ShowIntro when stage 5 begins.
            /// </summary>
            public CDralaviaDialog m_dialog2;
        }

        [System.Serializable]
        public class State5 : State
        {
            /// <summary>
            /// m_beamSpawn is where the stage-5 beam appears; m_targetPosition supplies the aim
            /// point, whose y is forced to 1.
            /// </summary>
            public Transform m_beamSpawn;
            public Transform m_targetPosition;
        }
    }

    /// <summary>
    /// Wait, AttackWait and Attack form the attack cycle. SwitchState holds the boss during a phase
    /// change, and TakeAwayArrows blocks WaitForAction while TakeAway runs. Init is the step before
    /// the first intro, and none marks a step with no follow-up.
    /// </summary>
    private enum BossState
    {
        none,
        Wait,
        Attack,
        AttackWait,
        SwitchState,
        TakeAwayArrows,
        Init
    }

    /// <summary>
    /// m_lastState is the step SwitchState() last acted on; entry actions run only when m_curState
    /// differs from it.
    /// </summary>
    private BossState m_curState;
    private BossState m_lastState;
    /// <summary>
    /// The step WaitForAction enters once the current step's wait time has passed.
    /// </summary>
    private BossState m_nextState;

    /// <summary>
    /// 0 until the first intro closes, then the current stage 1 to 5; raised only by ChangePhase.
    /// </summary>
    private int m_stateID = 0;

    /// <summary>
    /// While either flag is set, WaitForAction stops counting. PreAttack and AfterAttack clear them
    /// when their movement is done, as does MoveBackToStartPostion.
    /// </summary>
    private bool m_waitForPreAttack;
    private bool m_waitForAfterAttack;
    /// <summary>
    /// Set on entering Attack so Attack() polls beam progress; cleared by AfterAttack and
    /// ChangePhase.
    /// </summary>
    private bool m_attack;
    /// <summary>
    /// Makes ChangePhase switch the season once per phase change.
    /// </summary>
    private bool m_switchSeason;
    /// <summary>
    /// One-shot guard so Outro plays the death animation and opens the outro dialog a single time.
    /// </summary>
    private bool m_seasonClear;

    private CDralaviaHealthWitheringWitch m_health;
    /// <summary>
    /// Every spawned beam and dropped item, destroyed together in OnDisable.
    /// </summary>
    private List<GameObject> m_beamList;

    /// <summary>
    /// True from the first frame of a phase change until the next stage starts. It splits
    /// ChangePhase into a setup frame and a timed part.
    /// </summary>
    private bool m_wasChangePhase;
    /// <summary>
    /// Counted by WaitForAction and reset by SwitchState, except when entering the SwitchState
    /// step, so ChangePhase can keep its own count in the same field. Attack() also resets it when
    /// stages 2 to 4 end their effect.
    /// </summary>
    private float m_waitTimer;

    /// <summary>
    /// The beam the current attack is measured by. Unity's null check turns true once it is
    /// destroyed, which is what ends stage 5's attack.
    /// </summary>
    private Transform m_currentBeam;

    private bool m_outro;
    /// <summary>
    /// Handle to the endless DieFlicker loop; stopping it through this handle in Outro is the only
    /// way it ends.
    /// </summary>
    private Coroutine m_dieFlicker;

    /// <summary>
    /// Animator parameter hashes computed once, so SetTrigger calls do not hash strings on every
    /// call.
    /// </summary>
    public class Animations
    {
        public int Wait = Animator.StringToHash("Wait");
        public int Talk = Animator.StringToHash("Talk");
        public int TalkID = Animator.StringToHash("TalkID");
        public int AttackMouth = Animator.StringToHash("AttackMouth");
        public int Hurt = Animator.StringToHash("Hurt");
        public int Eyebeam = Animator.StringToHash("Eyebeam");
        public int Dead = Animator.StringToHash("Dead");
    }

    private Animations m_animations = new Animations();

    /// <summary>
    /// Applies only on difficulty 1 and scales each value by a fraction from DifficultyFactor.
    /// </summary>
    protected override void SetConfigData()
    {
        if (CDralaviaGameDataManager.Instance.Difficulty == 1)
        {
            // Example: a 1 s pause with a factor of 0.5 becomes 1.5 s.
            m_attackSetting.state2.m_delayBetweenAttack += m_attackSetting.state2.m_delayBetweenAttack * DifficultyFactor("BossWitchEasyPause");
            // The true argument lets GetComponentInChildren find the wind component while the wind
            // zone is still inactive; a force x of 10 with a factor of 0.2 becomes 12.
            m_attackSetting.state3.m_windZone.GetComponentInChildren<CDralaviaWind>(true).AddedForce.x += m_attackSetting.state3.m_windZone.GetComponentInChildren<CDralaviaWind>(true).AddedForce.x * DifficultyFactor("BossWitchEasyWind");
            m_attackSetting.state4.m_delayBetweenAttack += m_attackSetting.state2.m_delayBetweenAttack * DifficultyFactor("BossWitchEasyPause");
        }
    }

    protected override void Start()
    {
        base.Start();
        m_beamList = new List<GameObject>();
        InputManager.Instance.m_witchFigth = true;
        // Stored before anything moves the boss, since all stage-1 movement targets derive from
        // it.
        m_attackSetting.state1.m_normalYPos = transform.position.y;
        m_health = GetComponentInChildren<CDralaviaHealthWitheringWitch>();
        // Seeding m_lastState with Wait makes Init count as a change, so Init is recorded as the
        // last step. The later SwitchState(Wait, ...) after the intro then differs again and fires
        // the Wait trigger. With m_stateID still 0, GetCurrentWaitTime gives 0 and the next step
        // none does nothing.
        m_lastState = BossState.Wait;
        SwitchState(BossState.Init, BossState.none);
    }

    [SpaceAttribute(20f)]
    public float m_waitSecBeforOutro = 2f;

    protected override void Update()
    {
        if (IsPlayerDie())
            return;

        // Runs every frame, even after m_die is set, because the outro has to advance while the
        // fight block below is skipped.
        Outro();

        if (!m_die && !m_isIntro)
        {
            // ChangePhase needs several frames and starts the next stage only through NextPhase at
            // its end. Returning here skips the attack cycle so no new step begins mid-change;
            // this relies on GoToNextPhase staying true on the following frames.
            if (m_health.GoToNextPhase())
            {
                ChangePhase();
                return;
            }

            // WaitForAction may set the pre- or after-attack flag, which PreAttack and AfterAttack
            // act on in the same frame.
            WaitForAction();
            PreAttack();
            Attack();
            AfterAttack();
            IsDie();
        }

        // Called outside the fight block because that block is skipped while m_isIntro is set;
        // this drives both the first intro and the stage-5 dialog.
        ShowIntro();
    }

    /// <summary>
    /// Acts only after IsDie set m_outro. It first waits for the boss-death dialog to close, then
    /// shows the death animation and outro dialog once. Once that dialog closes, it starts Die a
    /// single time because m_outro is cleared.
    /// </summary>
    private void Outro()
    {
        if (m_outro)
        {
            if (m_bossDieDialog.IsDialogClose())
            {
                CDralaviaCameraManager.Instance.StopScreenShake();

                if (!m_seasonClear)
                {
                    m_seasonClear = true;
                    // DieFlicker never ends by itself, so it is stopped before the death animation
                    // takes over.
                    StopCoroutine(m_dieFlicker);
                    m_animator.SetTrigger(m_animations.Dead);
                    CAudioManager.Instance.PlayAndFadeIn("sfx_boss_witch_final_blow_00", PlayType.OneShot);

                    m_outroDialog.OpenDialogAfterSec(0.1f, true);
                }

                if (m_outro && m_outroDialog.IsDialogClose())
                {
                    m_outro = false;
                    StartCoroutine(Die());
                    InputManager.Instance.m_witchFigth = false;
                }
            }
        }
    }

    /// <summary>
    /// Undoes what the fight changed outside this object: potion permission, screen shake, wind,
    /// spawned objects and fight audio. This keeps them from lingering once the boss is disabled or
    /// destroyed.
    /// </summary>
    private void OnDisable()
    {
        m_player.Permissions.PotionEnabled = true;
        CDralaviaCameraManager.Instance.StopScreenShake();

        if (m_attackSetting.state3.m_windZone)
        {
            m_attackSetting.state3.m_windZone.SetActive(false);
        }

        foreach (var item in m_beamList)
        {
            Destroy(item);
        }
        CAudioManager.Instance.Stop("lvl_Boss_Final_theme");
        CAudioManager.Instance.Stop("lvl_Boss_Final_theme2");
        CAudioManager.Instance.Stop("sfx_boss_witch_anticipate");
        CAudioManager.Instance.Stop("mx_win_longer");
    }

    private void ChangePhase()
    {
        // Stage 5 has no next stage, so a phase signal there only checks for death.
        if (m_stateID == 5)
        {
            IsDie();
            return;
        }

        if (!m_wasChangePhase)
        {
            // Cancels a running SpawnBeams or TakeAway so no further beams or mana effects happen
            // during the stun.
            StopAllCoroutines();

            m_wasChangePhase = true;

            m_health.ResetHurt();
            m_animator.SetTrigger(m_animations.Hurt);
            CAudioManager.Instance.PlayAndFadeIn("sfx_boss_witch_hit_critical_00", PlayType.OneShot);
            m_waitTimer = 0f;

            // Each item flies from the boss to a random column at height 1.6. With two items and
            // four columns, both may land on the same column, since the picks are independent.
            if (m_stateID < 4)
            {
                for (int i = 0; i < m_witchSetting.m_spawnItems.Length; i++)
                {
                    int id = Random.Range(0, m_witchSetting.m_ItemSpawnPoints.Length);
                    Vector3 spawn = m_witchSetting.m_ItemSpawnPoints[id].position;
                    Vector3 target = new Vector3(spawn.x, 1.6f, 0);
                    GameObject beam = Instantiate(m_witchSetting.m_spawnItems[i], transform.position, Quaternion.identity);
                    var item = beam.GetComponent<CDralaviaMoveItemToPosition>();
                    if (item)
                    {
                        item.GoToPosition(target);
                    }
                    m_beamList.Add(beam);
                }
            }

            // Blocks WaitForAction and marks the boss as not yet back at rest;
            // MoveBackToStartPostion clears it on arrival, which the stage advance below waits
            // for.
            m_waitForAfterAttack = true;
            m_attack = false;
            CAudioManager.Instance.Stop("sfx_boss_witch_anticipate_00");
            m_attackSetting.state1.m_attackEffect.SetActive(false);
            m_switchSeason = true;

            if (m_attackSetting.state3.m_windZone.activeSelf)
            {
                m_attackSetting.state3.m_windZone.SetActive(false);
            }
        }
        else if (m_wasChangePhase)
        {
            // Counts from the 0 set on the setup frame; entering the SwitchState step does not
            // reset it.
            m_waitTimer += Time.deltaTime;
            if (m_waitTimer < m_witchSetting.m_hurtDelay)
            {
                return;
            }
            else if (m_curState != BossState.SwitchState)
            {
                SwitchState(BossState.SwitchState, BossState.none);
            }

            MoveBackToStartPostion();
            // Skipped when moving into stage 5, whose season switch happens in ShowIntro after
            // dialog2 closes.
            if (m_switchSeason && m_stateID + 1 != 5)
            {
                CDralaviaSeasonManager.Instance.SwitchSeason();
                CAudioManager.Instance.PlayAndFadeIn("sfx_boss_witch_season_change_00", PlayType.OneShot);
                m_switchSeason = false;
            }

            // Example: with m_hurtDelay 1 and m_waitForSwitch 1, this branch is reached from 2 s
            // on, but the stage advances only once the boss has risen back.
            if (m_waitTimer >= m_witchSetting.m_hurtDelay + m_witchSetting.m_waitForSwitch)
            {
                if (!m_waitForAfterAttack)
                {
                    m_wasChangePhase = false;
                    m_stateID++;
                    // The wind runs only during stage 3; the next phase change turns it off.
                    if (m_stateID == 3)
                    {
                        m_attackSetting.state3.m_windZone.SetActive(true);
                    }
                    m_waitTimer = 0f;
                    // Stage 5 reuses the intro path: m_isIntro halts the cycle in Update, and
                    // ShowIntro opens dialog2.
                    if (m_stateID == 5)
                    {
                        m_isIntro = true;
                    }
                    // Restarts the cycle at Wait; NextPhase is called last so health leaves its
                    // phase-change state only after the new stage is set up.
                    SwitchState(BossState.Wait, BossState.AttackWait);
                    m_health.NextPhase();
                }
            }
        }
    }

    /// <summary>
    /// Each frame while the player is dead, this runs in order: the death dialog, which also counts
    /// a try, then one hint dialog, then a return to the map after both close. It returns true so
    /// Update skips the fight.
    /// </summary>
    protected override bool IsPlayerDie()
    {
        PlayerDie();
        if (m_loose)
        {
            if (!m_isDialogOpen)
            {
                CAudioManager.Instance.Stop("lvl_Boss_Final_theme");
                CAudioManager.Instance.Stop("lvl_Boss_Final_theme2");
                m_attackSetting.state1.m_attackEffect.SetActive(false);
                CDralaviaCameraManager.Instance.StopScreenShake();

                if (InputManager.Instance)
                {
                    InputManager.Instance.StopVibra();
                }
                // Marks the setup as done so it runs once per death; the try count raised here is
                // what CheckTry reads.
                m_isDialogOpen = true;
                m_playerDieDialog.OpenDialogAfterSec(1f, true);
                CDralaviaGameDataManager.Instance.BossWitchTries++;
            }
            else if (m_playerDieDialog.IsDialogClose() && m_showHint)
            {
                m_isDialogOpen = true;
                m_showHint = false;
                // Marking the hint as shown lets the next frames fall through to the map branch
                // once both dialogs are closed.
                m_hintDialog.OpenHintDialog(4);
            }
            else if (m_playerDieDialog.IsDialogClose() && m_hintDialog.IsDialogClose())
            {
                // Re-enabled before leaving because stage 5 turns potions off.
                m_player.Permissions.PotionEnabled = true;
                CDralaviaGameManager.GetInstance().m_backToHub = true;
                GoToMap(CLogicManager.Instance.GetLogicBySceneName(SceneManager.GetActiveScene().name));
            }

            return true;
        }
        return false;
    }

    /// <summary>
    /// Serves the first intro and the stage-5 dialog; the player is frozen every frame while
    /// m_isIntro is set.
    /// </summary>
    protected override void ShowIntro()
    {
        if (m_isIntro)
        {
            StopPlayer(true);
            // Both flags are needed so this branch acts only after this method itself opened the
            // dialog.
            if (m_isDialogOpen && m_introDialog.IsDialogClose())
            {
                m_isDialogOpen = false;
                StopPlayer(false);
                m_isIntro = false;
                m_player.BehaviorState.InBossFight = true;
                // The first intro starts stage 1; until then m_stateID is 0.
                if (m_stateID != 5)
                {
                    CAudioManager.Instance.PlayAndFadeIn("lvl_Boss_Final_theme", PlayType.Loop);
                    m_stateID = 1;
                    SwitchState(BossState.Wait, BossState.AttackWait);
                }
                else
                {
                    // Stage 5 takes shooting and potions away and enters TakeAwayArrows, whose
                    // coroutine resumes the attack cycle on its own.
                    CDralaviaSeasonManager.Instance.SwitchSeason();
                    CAudioManager.Instance.PlayAndFadeIn("sfx_boss_witch_season_change_00", PlayType.OneShot);
                    m_player.Permissions.ShootEnabled = false;
                    m_player.Permissions.PotionEnabled = false;
                    CDralaviaGUIManager.GetInstance().SetActiveArrowUI(false);
                    CDralaviaGUIManager.GetInstance().SetActivePotionUI(false);
                    SwitchState(BossState.TakeAwayArrows, BossState.AttackWait);
                }
            }
            else if (!m_isDialogOpen)
            {
                // The swap happens before opening, so stage 5 shows dialog2 instead of the first
                // intro.
                if (m_stateID == 5)
                {
                    m_introDialog = m_attackSetting.state4.m_dialog2;
                    CAudioManager.Instance.Stop("lvl_Boss_Final_theme");
                }
                m_introDialog.OpenDialogAfterSec(0f, true);
                m_isDialogOpen = true;
            }
        }
    }

    /// <summary>
    /// Resets the timer for every step except SwitchState, so ChangePhase's timing keeps running
    /// through the state change.
    /// </summary>
    private void SwitchState(BossState _newState, BossState _nextState)
    {
        m_curState = _newState;
        m_nextState = _nextState;

        if (_newState != BossState.SwitchState)
        {
            m_waitTimer = 0f;
        }

        SwitchState();
    }

    protected override void SwitchState()
    {
        // Entry actions run only on an actual change, so each step's animation, effect or beam
        // fires once per entry.
        if (m_curState != m_lastState)
        {
            switch (m_curState)
            {
                case BossState.Wait:
                    m_animator.SetTrigger(m_animations.Wait);
                    break;

                case BossState.SwitchState:
                    m_animator.SetTrigger(m_animations.Wait);
                    break;

                case BossState.AttackWait:
                    {
                        // Stage 1 uses its own effect; stages 2 to 4 share state2's effect, whose
                        // active flag later marks the attack as running.
                        switch (m_stateID)
                        {
                            case 1:
                                m_animator.SetTrigger(m_animations.AttackMouth);
                                m_attackSetting.state1.m_attackEffect.SetActive(true);
                                CAudioManager.Instance.PlayAndFadeIn("sfx_boss_witch_anticipate_00", PlayType.OneShot);
                                break;
                            case 2:
                            case 3:
                            case 4:
                                m_animator.SetTrigger(m_animations.AttackMouth);
                                CAudioManager.Instance.PlayAndFadeIn("sfx_boss_witch_anticipate_00", PlayType.OneShot);
                                m_attackSetting.state2.m_attackEffect.SetActive(true);
                                break;
                            case 5:
                                m_animator.SetTrigger(m_animations.Eyebeam);

                                break;
                        }
                        break;
                    }
                case BossState.Attack:
                    {
                        switch (m_stateID)
                        {
                            case 1:
                                {
                                    // The 0 passed here differs from the 1 the other stages pass;
                                    // the beam's transform becomes what Attack() measures.
                                    Vector3 spawn = m_attackSetting.state1.m_beamSpawnPoint.position;
                                    GameObject beam = Instantiate(m_attackSetting.state1.m_beam, spawn, Quaternion.identity);

                                    var Script = beam.GetComponentInChildren<CDralaviaWitchBeam>();
                                    Script.StartBeam(m_attackSetting.state1.m_attackSpeed, 0f);
                                    m_currentBeam = Script.transform;
                                    m_beamList.Add(beam);
                                    break;
                                }
                            case 2:
                            case 4:
                                // SwitchState sets m_currentBeam only after the third beam spawns.
                                // Until then Attack() has nothing to poll, and the Attack step
                                // waits.
                                StartCoroutine(SpawnBeams());
                                break;
                            case 3:
                                {
                                    int id = 0;
                                    // Random.Range over ints excludes the upper bound, so 0 to 9
                                    // is drawn and 5 to 9 picks the last column, an even chance
                                    // for either side.
                                    if (Random.Range(0, 10) >= 5)
                                    {
                                        id = 1;
                                    }
                                    Vector3 spawn = (id == 1) ? m_witchSetting.m_spawnSponts.GetChild(m_witchSetting.m_spawnSponts.childCount - 1).position : m_witchSetting.m_spawnSponts.GetChild(0).position;
                                    // The stage-3 beam always starts at height 8, above the chosen
                                    // end column.
                                    spawn.y = 8;
                                    GameObject beam = Instantiate(m_attackSetting.state3.m_beam, spawn, Quaternion.identity);
                                    var Script = beam.GetComponentInChildren<CDralaviaWitchBeam>();

                                    Script.StartToWayBeam(m_attackSetting.state3.m_attackSpeed, 1f, (id == 1), 5f, m_attackSetting.state3.m_horiDelay);
                                    m_currentBeam = Script.transform;
                                    m_beamList.Add(beam);
                                    break;
                                }
                            case 5:
                                {
                                    Vector3 target = m_attackSetting.state5.m_targetPosition.position;
                                    // Only the aim point's height is fixed, to 1; its x comes from
                                    // the target transform.
                                    target.y = 1f;
                                    GameObject beam = Instantiate(m_attackSetting.state5.m_beam, m_attackSetting.state5.m_beamSpawn.position, Quaternion.identity);
                                    var Script = beam.GetComponentInChildren<CDralaviaWitchStrongBeam>();
                                    Script.StartBeam(m_attackSetting.state5.m_attackSpeed, target);
                                    m_currentBeam = Script.transform;
                                    m_beamList.Add(beam);
                                    break;
                                }
                        }
                        // Set for every stage so Attack() starts polling the tracked beam.
                        m_attack = true;
                        break;
                    }
                case BossState.Init:
                    break;

                case BossState.TakeAwayArrows:
                    StartCoroutine(TakeAway());
                    break;
            }
            m_lastState = m_curState;
        }
    }

    /// <summary>
    /// Once the current step's wait time passes, it moves on according to m_nextState. Wait starts
    /// the return movement, AttackWait starts the approach, and Attack enters the Attack step.
    /// TakeAwayArrows and pending movements pause it entirely.
    /// </summary>
    private void WaitForAction()
    {
        if (m_waitForPreAttack || m_waitForAfterAttack)
        {
            return;
        }

        if (m_curState == BossState.TakeAwayArrows)
        {
            return;
        }

        float wait = GetCurrentWaitTime();
        m_waitTimer += Time.deltaTime;
        if (m_waitTimer >= wait)
        {
            switch (m_nextState)
            {
                case BossState.Wait:
                    m_waitForAfterAttack = true;
                    m_animator.SetTrigger(m_animations.Wait);
                    break;

                case BossState.AttackWait:
                    m_waitForPreAttack = true;
                    break;

                case BossState.Attack:
                    SwitchState(BossState.Attack, BossState.Wait);
                    break;
            }
        }
    }

    /// <summary>
    /// Returns 0 for any pairing not listed, such as the Init and SwitchState steps or stage 0.
    /// </summary>
    private float GetCurrentWaitTime()
    {
        float wait = 0f;
        switch (m_stateID)
        {
            case 1:
                {
                    if (m_curState == BossState.Wait && m_nextState == BossState.AttackWait)
                    {
                        wait = m_attackSetting.state1.m_waitToAttack;
                    }
                    else if (m_curState == BossState.AttackWait && m_nextState == BossState.Attack)
                    {
                        wait = m_attackSetting.state1.m_attackDelay;
                    }
                    else if (m_curState == BossState.Attack)
                    {
                        wait = m_attackSetting.state1.m_attackTime;
                    }
                    break;
                }
            case 2:
                {
                    if (m_curState == BossState.Wait && m_nextState == BossState.AttackWait)
                    {
                        wait = m_attackSetting.state2.m_waitToAttack;
                    }
                    else if (m_curState == BossState.AttackWait && m_nextState == BossState.Attack)
                    {
                        wait = m_attackSetting.state2.m_attackDelay;
                    }
                    else if (m_curState == BossState.Attack)
                    {
                        // 100 s only caps the step. The real end is when Attack() turns state2's
                        // effect off and resets the timer, after which 0.2 s remains. Example: the
                        // effect goes off 1.7 s in, so the Wait step starts 0.2 s later.
                        wait = 100f;
                        if (!m_attackSetting.state2.m_attackEffect.activeSelf)
                        {
                            wait = 0.2f;
                        }
                    }
                    break;
                }
            case 3:
                {
                    if (m_curState == BossState.Wait && m_nextState == BossState.AttackWait)
                    {
                        wait = m_attackSetting.state3.m_waitToAttack;
                    }
                    else if (m_curState == BossState.AttackWait && m_nextState == BossState.Attack)
                    {
                        wait = m_attackSetting.state3.m_attackDelay;
                    }
                    else if (m_curState == BossState.Attack)
                    {
                        wait = 100f;
                        if (!m_attackSetting.state2.m_attackEffect.activeSelf)
                        {
                            wait = 0.2f;
                        }
                    }
                    break;
                }
            case 4:
                {
                    if (m_curState == BossState.Wait && m_nextState == BossState.AttackWait)
                    {
                        wait = m_attackSetting.state4.m_waitToAttack;
                    }
                    else if (m_curState == BossState.AttackWait && m_nextState == BossState.Attack)
                    {
                        wait = m_attackSetting.state4.m_attackDelay;
                    }
                    else if (m_curState == BossState.Attack)
                    {
                        wait = 100f;
                        if (!m_attackSetting.state2.m_attackEffect.activeSelf)
                        {
                            wait = 0.2f;
                        }
                    }
                    break;
                }
            case 5:
                {
                    if (m_curState == BossState.Wait && m_nextState == BossState.AttackWait)
                    {
                        wait = m_attackSetting.state5.m_waitToAttack;
                    }
                    else if (m_curState == BossState.AttackWait && m_nextState == BossState.Attack)
                    {
                        wait = m_attackSetting.state5.m_attackDelay;
                    }
                    else if (m_curState == BossState.Attack)
                    {
                        wait = 100f;
                        // Attack() has no stage-5 case; the step ends 0.2 s after the strong beam
                        // has been destroyed.
                        if (!m_currentBeam)
                        {
                            wait = 0.2f;
                        }
                    }
                    break;
                }
        }
        return wait;
    }

    /// <summary>
    /// Stage 1 descends at m_moveSpeed and enters AttackWait only within 0.1 units of the target;
    /// stages 2 to 5 enter it at once.
    /// </summary>
    private void PreAttack()
    {
        if (!m_waitForPreAttack)
        {
            return;
        }

        float step = 0f;

        switch (m_stateID)
        {
            case 1:
                {
                    step = m_attackSetting.state1.m_moveSpeed * Time.deltaTime;
                    Vector3 target = transform.position;
                    target.y = m_attackSetting.state1.m_normalYPos - m_attackSetting.state1.m_goDownToAttack;
                    transform.position = Vector3.MoveTowards(transform.position, target, step);
                    if (Vector3.Distance(transform.position, target) < 0.1f)
                    {
                        m_waitForPreAttack = false;
                        SwitchState(BossState.AttackWait, BossState.Attack);
                    }
                    break;
                }
            case 2:
            case 3:
            case 4:
            case 5:
                m_waitForPreAttack = false;
                SwitchState(BossState.AttackWait, BossState.Attack);
                break;
        }
    }

    /// <summary>
    /// Stage 1 rises back to its resting height and re-enters Wait only on arrival. Its beam
    /// tracking is cleared on the first frame so Attack() stops polling. Stages 2 to 5 finish at
    /// once and turn state2's effect off.
    /// </summary>
    private void AfterAttack()
    {
        if (!m_waitForAfterAttack)
        {
            return;
        }

        float step = 0f;
        switch (m_stateID)
        {
            case 1:
                {
                    step = m_attackSetting.state1.m_moveSpeed * Time.deltaTime;
                    Vector3 target = transform.position;
                    target.y = m_attackSetting.state1.m_normalYPos;
                    transform.position = Vector3.MoveTowards(transform.position, target, step);
                    if (Vector3.Distance(transform.position, target) < 0.1f)
                    {
                        m_waitForAfterAttack = false;
                        SwitchState(BossState.Wait, BossState.AttackWait);
                    }
                    m_currentBeam = null;
                    m_attack = false;
                    break;
                }
            case 2:
            case 3:
            case 4:
            case 5:
                m_currentBeam = null;
                m_waitForAfterAttack = false;
                SwitchState(BossState.Wait, BossState.AttackWait);
                m_attack = false;
                m_attackSetting.state2.m_attackEffect.SetActive(false);
                break;
        }
    }

    /// <summary>
    /// Measures how far the tracked beam has moved in its local position, in units of its child
    /// count.
    /// </summary>
    private void Attack()
    {
        if (!m_attack)
        {
            return;
        }

        Transform currentBeam = m_currentBeam;
        if (!currentBeam)
        {
            return;
        }

        int orientation = -1;
        switch (m_stateID)
        {
            case 1:
                {
                    // Stage 1 uses signed x: a beam with 4 children turns the effect off once x
                    // rounds to 5 or more.
                    orientation = Mathf.RoundToInt(currentBeam.localPosition.x);
                    if (orientation > currentBeam.childCount)
                    {
                        m_attackSetting.state1.m_attackEffect.SetActive(false);
                    }
                    break;
                }
            case 2:
            case 3:
            case 4:
                {
                    // Example: with 5 children and a local y of -5.6, this rounds to -6, becomes 6
                    // and exceeds 5, so the effect goes off and the 0.2 s end wait begins.
                    orientation = Mathf.RoundToInt(currentBeam.localPosition.y);
                    if (orientation < 0)
                    {
                        orientation *= -1;
                    }

                    if (orientation > currentBeam.childCount && m_attackSetting.state2.m_attackEffect.activeSelf)
                    {
                        m_waitTimer = 0f;
                        m_attackSetting.state2.m_attackEffect.SetActive(false);
                    }
                    break;
                }
        }
    }

    /// <summary>
    /// Fires three beams in three distinct columns, pausing between them but not after the third.
    /// Rejected picks retry without yielding, so m_spawnSponts needs at least three children.
    /// Example: with 6 children, picks of 2, 2 and 5 lead to a retry, and so on.
    /// </summary>
    private IEnumerator SpawnBeams()
    {
        // -1 marks an unused slot; column indexes from Random.Range are never negative, so it
        // cannot collide.
        int[] spawIDs = new int[] { -1, -1, -1 };
        int count = 0;
        while (count < 3)
        {
            int spawn = Random.Range(0, m_witchSetting.m_spawnSponts.childCount);
            bool blockPos = false;
            for (int i = 0; i < 3; i++)
            {
                if (spawn == spawIDs[i])
                {
                    blockPos = true;
                }
            }
            if (!blockPos)
            {
                count++;
                for (int i = 0; i < 3; i++)
                {
                    if (spawIDs[i] == -1)
                    {
                        spawIDs[i] = spawn;
                        break;
                    }
                }
                Vector3 target = m_witchSetting.m_spawnSponts.GetChild(spawn).position;

                GameObject beam;
                if (m_stateID == 2)
                {
                    // Stage-2 beams start at ground height 0, stage-4 beams at height 8.
                    target.y = 0;
                    beam = Instantiate(m_attackSetting.state2.m_beam, target, Quaternion.identity);
                    beam.GetComponentInChildren<CDralaviaWitchBeam>().StartBeam(m_attackSetting.state2.m_attackSpeed, 1f);
                }
                else
                {
                    target.y = 8f;
                    beam = Instantiate(m_attackSetting.state4.m_beam, target, Quaternion.identity);
                    beam.GetComponentInChildren<CDralaviaWitchBeam>().StartBeam(m_attackSetting.state4.m_attackSpeed, 1f);
                }
                m_beamList.Add(beam);
                if (count == 3)
                {
                    // Only the third beam is tracked, so the attack lasts until that beam has
                    // travelled far enough.
                    m_currentBeam = beam.GetComponentInChildren<CDralaviaWitchBeam>().transform;
                    break;
                }

                if (m_stateID == 2)
                {
                    yield return new WaitForSeconds(m_attackSetting.state2.m_delayBetweenAttack);
                }
                else
                {
                    yield return new WaitForSeconds(m_attackSetting.state4.m_delayBetweenAttack);
                }
            }
        }
        yield return new WaitForSeconds(1f);
        yield return null;
    }

    /// <summary>
    /// Rises toward the resting height at m_moveSpeed. Within 0.1 units it clears
    /// m_waitForAfterAttack, which ChangePhase waits for, and returns true.
    /// </summary>
    private bool MoveBackToStartPostion()
    {
        float step = m_attackSetting.state1.m_moveSpeed * Time.deltaTime;
        Vector3 target = transform.position;
        target.y = m_attackSetting.state1.m_normalYPos;
        transform.position = Vector3.MoveTowards(transform.position, target, step);
        if (Vector3.Distance(transform.position, target) < 0.1f)
        {
            m_waitForAfterAttack = false;
            return true;
        }
        return false;
    }

    protected override void IsDie()
    {
        // The m_die guard makes the death setup run once, though ChangePhase and Update may call
        // this every frame.
        if (m_health.IsDie())
        {
            if (!m_die)
            {
                m_die = true;

                if (InputManager.Instance)
                {
                    InputManager.Instance.StopVibra();
                }

                m_player.BehaviorState.InBossFight = false;

                m_bossDieDialog.OpenDialogAfterSec(0.1f, true);

                RuntimeAnimatedColliderSwitch RACS = transform.GetComponentInChildren<RuntimeAnimatedColliderSwitch>();
                if (RACS)
                {
                    RACS.enabled = false;
                }

                // All child colliders are disabled so nothing collides with the boss during the
                // outro.
                Collider2D[] colls = transform.GetComponentsInChildren<Collider2D>();
                for (int i = 0; i < colls.Length; i++)
                {
                    colls[i].enabled = false;
                }

                m_isDialogOpen = true;
                m_outro = true;
                m_player.BehaviorState.IsOutro = true;

                StopPlayer(true);
                if (InputManager.Instance)
                {
                    InputManager.Instance.StartVibra(0.4f);
                }

                CAudioManager.Instance.PlayAndFadeIn("sfx_boss_die_00", PlayType.Loop);
                CAudioManager.Instance.Stop("lvl_Boss_Final_theme");
                CAudioManager.Instance.Stop("lvl_Boss_Final_theme2");
                CAudioManager.Instance.Stop("sfx_boss_witch_anticipate_00");

                transform.GetComponentInChildren<ParticleSystem>().Play();

                CDralaviaGameDataManager.Instance.StoryProgress = 20;

                CDralaviaGUIManager.GetInstance().ShowAutoSave(1f);

                CDralaviaGameManager.GetInstance().SaveCurrentValues();

                // Keeps the handle because the loop only ends through StopCoroutine in Outro.
                m_dieFlicker = StartCoroutine(DieFlicker());

                if (CDralaviaAchievementManager.Instance != null)
                {
                    CDralaviaAchievementManager.Instance.CheckOnGameEnd();
                }
            }
        }
    }

    /// <summary>
    /// Calls the health flicker every 0.16 s, about six times a second, until Outro stops it.
    /// </summary>
    private IEnumerator DieFlicker()
    {
        while (true)
        {
            m_health.DieFlicker(1);
            yield return new WaitForSeconds(0.16f);
        }
    }

    /// <summary>
    /// Runs at least about 14.7 s: 2 s, 4 s, 6 s, a fade of at least 2.5 s and 0.2 s, before
    /// handing over to loading logic.
    /// </summary>
    protected override IEnumerator Die()
    {
        // Setting black and then alpha 0 makes the overlay start invisible and darken to black.
        m_whiteFade.color = Color.black;
        Color col = m_whiteFade.color;
        col.a = 0;
        m_whiteFade.color = col;


        CAudioManager.Instance.PlayAndFadeIn("lvl_win_longer", PlayType.OneShot);

        yield return new WaitForSeconds(2f);
        m_player.GetComponent<Animator>().SetTrigger(CDralaviaAnimationStrings.StartOutroHash);

        yield return new WaitForSeconds(4f); // entsprechend der Outroanimation die vom Spieler gespielt wird

        CAudioManager.Instance.Stop("sfx_boss_die_00");

        yield return new WaitForSeconds(6f);

        // Adding 0.01 every 0.025 s takes about 100 steps, so the fade lasts at least 2.5 s.
        while (col.a < 1)
        {
            col.a += 0.01f;
            m_whiteFade.color = col;

            yield return new WaitForSeconds(0.025f); // entsprechend der Outroanimation die vom Spieler gespielt wird
        }

        if (InputManager.Instance)
        {
            InputManager.Instance.StopVibra();
        }

        yield return new WaitForSeconds(0.2f);

        ParticleSystem[] partic = transform.GetComponentsInChildren<ParticleSystem>();
        foreach (ParticleSystem item in partic)
        {
            item.Stop();
        }
        // Removes the current scene's logic and queues loading, with the world map point set so
        // the outro follows.
        CLogic map = CLogicManager.Instance.GetLogicBySceneName(SceneManager.GetActiveScene().name);

        CLogicManager.Instance.RemoveLogic(map);

        CDralaviaGameManager.GetInstance().m_goToMap = false;
        CDralaviaGameManager.GetInstance().m_currentWorldMapPoint = "Outro";
        m_player.Permissions.PotionEnabled = true;
        CLogicManager.Instance.AddLogic<CDralaviaLoadingScene>();


    }

    /// <summary>
    /// Takes about 3.2 s in total: 0.2, 0.3, 2, 0.2 and 0.5. During this time the TakeAwayArrows
    /// step blocks WaitForAction, and only the final SwitchState resumes the cycle.
    /// </summary>
    private IEnumerator TakeAway()
    {
        StopPlayer(true);
        if (InputManager.Instance)
        {
            InputManager.Instance.StartVibra(0.5f);
        }
        m_animator.SetTrigger(m_animations.AttackMouth);
        yield return new WaitForSeconds(0.2f);
        CAudioManager.Instance.PlayAndFadeIn("sfx_boss_witch_mana_block_00", PlayType.OneShot);
        m_attackSetting.state2.m_attackEffect.SetActive(true);
        yield return new WaitForSeconds(0.3f);
        // Started on this object, so ChangePhase's StopAllCoroutines would cancel it too.
        StartCoroutine(CDralaviaUpgradeSeasonbar.Instance.SetNoManaBarWithAnimation());
        yield return new WaitForSeconds(2f);
        m_attackSetting.state2.m_attackEffect.SetActive(false);
        yield return new WaitForSeconds(0.2f);
        m_animator.SetTrigger(m_animations.Wait);
        yield return new WaitForSeconds(0.5f);

        CAudioManager.Instance.PlayAndFadeIn("lvl_Boss_Final_theme2", PlayType.Loop);
        SwitchState(BossState.Wait, BossState.AttackWait);
        StopPlayer(false);
        if (InputManager.Instance)
        {
            InputManager.Instance.StopVibra();
        }
    }

    protected override bool CheckTry()
    {
        // The +1 counts the attempt in progress. With a threshold of 3, this returns true once 2
        // earlier tries are recorded.
        if (CDralaviaGameDataManager.Instance.BossWitchTries + 1 >= CStaticDataManager.Instance.GetInt("0_3WWTutorial"))
        {
            return true;
        }
        return false;
    }
}
