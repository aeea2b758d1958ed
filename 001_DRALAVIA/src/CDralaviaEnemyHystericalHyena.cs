/*
 * Runs the hyena boss as a per-frame state machine: Update first plays the intro walk and dialog,
 * then each frame calls the hurt, freeze, shield, timed-wait, rush, attack, hurt-attack, death and
 * movement handlers in a fixed order. m_curState selects the behaviour, and SwitchState applies
 * its animator and sound changes once on entry. m_nextState names the state that WaitForAction
 * moves to when m_waitTimer reaches the duration chosen by m_waitState. The season (SeasonA or
 * SeasonB) and hits reported by the shield and health components move the boss between shielding,
 * getting wet, freezing, shaking free and rushing. After a hurt while frozen, or a potion hit, it
 * charges to a firing spot and shoots a volley that grows with each hurt.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using MoreMountains.CorgiEngine;
using DRALAVIA;
using System;

public class CDralaviaEnemyHystericalHyena : CDralaviaEnemyBoss {
	/// <summary>
	/// Current mode of the boss; every handler in Update checks it to decide whether it runs this
	/// frame.
	/// </summary>
	enum BossState
    {
		none,
        Walk,
        Wait,
        Protect,
		ProtectWithIcicle,
        Attack,
        Shake,
        Wet,
        Frozen,
		Hurt,
		HurtAttack,
		Init
    }

    /// <summary>
    /// Chooses which inspector duration GetCurrentWaitTime returns; none yields 0. It is assigned
    /// separately from BossState, so a state switch that does not set it keeps the previous
    /// duration.
    /// </summary>
    enum WaitState
    {
		none,
		AfterIntro,
        Protect,
        AfterAttack,
        AttackDelay,
        Shake,
        Wet,
        Hurt,
        HurtAttack,
		Frozen,
    }

    /// <summary>
    /// Path and speed data: the boss patrols movePoints in a loop, rushes to endRushPositon and
    /// fires its hurt volley from shotPosition; rushSpeed also serves as the animator speed
    /// multiplier during a rush.
    /// </summary>
    [System.Serializable]
    public class MovementSetting 
    {
        public Transform introPosition;
		[Space(10.0f)]
		public Transform[] movePoints;
		[Space(10.0f)]
		public Transform endRushPositon;
		public Transform shotPosition;
		[Space(10.0f)] 
		public float walkSpeed = 0.75f;
		public float rushSpeed = 2.0f;
		
	}

	/// <summary>
	/// Timing for the plain attack and the hurt volley; speedFactor adds walking speed per hurt,
	/// e.g. with the defaults and two hurts the speed is 0.75 + 2 * 0.2 = 1.15.
	/// </summary>
	[System.Serializable]
    public class AttackSetting 
    {
        public CDralaviaShieldHyena shieldArea;
        [Space(10.0f)]
        public Transform shotPosition;
		public float waitAfterAttack = 0.5f;
		public float waitAttackDelay = 0.5f;
        [Space(10.0f)]
        public float speedFactor = 0.2f;
        [Space(10.0f)]
        public float shotDelay = 0.5f;
        public float waitSingleShot = 1.0f;
        public float waitDoubleShot = 2.0f;
        public float waitDoubleInterval = 0.5f;
	}

	/// <summary>
	/// Durations in seconds for each timed wait, looked up through WaitState in GetCurrentWaitTime.
	/// </summary>
	[System.Serializable]
    public class Setting  
    {
		public CDralaviaShieldIcicle shieldUp;
		public float waitAfterIntro = 1.0f;
		[Space(10.0f)] 
		public float stayInProtect = 1.0f;
		public float stayWithIcicle = 5.0f;
		[Space(10.0f)] 
		public float stayWet = 3.0f;
		public float delayShake = 1.0f;
		[Space(10.0f)] 
		public float stayFrozen = 3.0f;
		public float delayHurt = 1.0f;

	}	

	public MovementSetting m_movementSetting;
	public AttackSetting m_attackSetting;
	public Setting m_settings;

	[Space(10.0f)] 
    public ParticleSystem m_bossExplode;
	public ParticleSystem m_waterdrops; 
	public ParticleSystem m_iceSparkles; 
	[Space(10.0f)] 
	public CDralaviaProjectileHyena m_projectile;

	/// <summary>
	/// Health component found among the children; it reports hurts, rush requests and death, and
	/// decides whether damage is accepted.
	/// </summary>
	private CDralaviaHealthHyena m_health;

	private BossState m_curState;
    /// <summary>
    /// Last state whose entry effects were applied; SwitchState compares against it so that
    /// re-entering the same state does nothing.
    /// </summary>
    private BossState m_lastState;
    /// <summary>
    /// State that WaitForAction switches to once the current wait ends; none means the current
    /// state holds.
    /// </summary>
    private BossState m_nextState;
    private WaitState m_waitState;

    private bool m_isWet;
    private bool m_isRush;
    private bool m_icicleInShield;
    private bool m_frozen;
    private bool m_getHurt;
    private bool m_isInProtect;
    private bool m_canMove;
    /// <summary>
    /// Number of hurts taken so far; it raises the walking speed and sets how many shots the hurt
    /// volley fires.
    /// </summary>
    private int m_hurtCount;
    /// <summary>
    /// Index into movePoints of the current patrol target; it wraps back to 0 after the last point.
    /// </summary>
    private int m_pathIdx;
    private float m_moveSpeed;
    private bool m_startHurtAttack;
    private int m_shotCount;
    /// <summary>
    /// Seconds spent in the current state; SwitchState zeroes it on every real state change.
    /// </summary>
    private float m_waitTimer;
	
	/// <summary>
	/// On difficulty 1 both values grow by a fraction, e.g. hitsToRush 4 with a factor of 0.3
	/// becomes 4 + (int)1.2 = 5, because the cast truncates; stayFrozen keeps its fraction.
	/// </summary>
	protected override void SetConfigData()
    {
        if(CDralaviaGameDataManager.Instance.Difficulty == 1)
        {
            m_health.m_hitsToRush += (int)(m_health.m_hitsToRush * DifficultyFactor("BossHyenaEasyAggro"));
            m_settings.stayFrozen += m_settings.stayFrozen * DifficultyFactor("BossHyenaEasyFrozen");
        }
    }

	protected override void Start()
    {
		// m_health is assigned before base.Start() because SetConfigData reads it; any call to
		// SetConfigData made from the base must come after this line.
		m_health = GetComponentInChildren<CDralaviaHealthHyena>();
		base.Start();

        m_animator = GetComponentInChildren<Animator>();
        m_moveSpeed = m_movementSetting.walkSpeed;
        m_waitState = WaitState.none;

        // Init only starts the walk animation; with next state none nothing follows until
        // ShowIntro moves the boss on.
        SwitchState(BossState.Init, BossState.none);
    }
 
 	/// <summary>
 	/// Intro sequence over several frames: walk to introPosition at a fixed speed, open the intro
 	/// dialog on arrival, and once it closes start the music, release the player and begin the
 	/// fight.
 	/// </summary>
 	protected override void ShowIntro()
    {
        if(m_isIntro)
        {
            StopPlayer(true);
            if (m_isDialogOpen && m_introDialog.IsDialogClose())
            {
                CAudioManager.Instance.PlayAndFadeIn("lvl_Boss_theme",PlayType.BGM,0f);
                CAudioManager.Instance.PlayAndFadeIn("lvl_Boss_ambience",PlayType.BGM,0f);

                m_isDialogOpen = false;
                StopPlayer(false);
                m_isIntro = false;
                m_player.BehaviorState.InBossFight = true;
                // The state is already Wait from the moment the dialog opened, so SwitchState does
                // not reset the timer; it is cleared explicitly below so that waitAfterIntro is
                // measured from the dialog closing.
                SwitchState(BossState.Wait, BossState.Walk);
                m_waitState = WaitState.AfterIntro;
				m_waitTimer = 0;
            }
            else if (!m_isDialogOpen && Vector3.Distance(transform.position, m_movementSetting.introPosition.position) < 0.1f)
            {
                SwitchState(BossState.Wait, BossState.none);
                m_introDialog.OpenDialog(false);
                m_isDialogOpen = true;
            }
            else if (!m_isDialogOpen)
            {
                // Fixed speed of 2 units per second, independent of walkSpeed.
                float step = 2 * Time.deltaTime;
                transform.position = Vector3.MoveTowards(transform.position, m_movementSetting.introPosition.position, step);
            }
        }
    }
  
	/// <summary>
	/// Handler order matters: hurts are checked before freezing, and on the frame the boss freezes
	/// the rest of the frame is skipped; the later handlers each return early in states they do not
	/// cover.
	/// </summary>
	protected override void Update ()
    {
        if (IsPlayerDie())
        {
			return; 
		}

		// While paused the looping stomp sound is stopped, so Move restarts it when play resumes.
		if(CDralaviaGameManager.GetInstance().Paused)
        {
            if (CAudioManager.Instance.IsPlaying("sfx_boss_hyena_stomp_00"))
            {
                CAudioManager.Instance.Stop("sfx_boss_hyena_stomp_00");
            }

            return;
        }   
   
        if (!m_die && !m_isIntro)
        {
            // Captured before the handlers run, so IsProtected reports the shield state as of the
            // start of this frame.
            m_isInProtect = m_curState == BossState.Protect || m_curState == BossState.ProtectWithIcicle;

            GetHurt();
			if(Frozen())
				return;
           
			Protect();
            WaitForAction();
            CheckRush();
            AttackPlayer();
			HurtAttack();
            IsDie();
			Move();
        }
        else ShowIntro();

    }

	/// <summary>
	/// A reported hurt only counts while frozen or when it comes from a potion outside the Hurt
	/// state; it clears wet, frozen and rush, blocks damage and queues the hurt volley after
	/// delayHurt.
	/// </summary>
	public void GetHurt(bool _isPotion = false)
    {
		if (m_health.GetHurt())
        {
            if (m_curState == BossState.Frozen || (_isPotion && m_curState != BossState.Hurt))
            {
                SwitchState(BossState.Hurt, BossState.HurtAttack);
                m_getHurt = true;
                m_isWet = false;
                m_frozen = false;
                m_isRush = false;
				m_animator.speed = 1.0f;
                // Uses m_hurtCount before the increment below, so the first hurt walks at plain
                // walkSpeed.
                m_moveSpeed = m_movementSetting.walkSpeed + m_hurtCount * m_attackSetting.speedFactor;
                m_canMove = false;
                m_health.ResetHurt();
                m_health.ResetRush();
                m_waitState = WaitState.Hurt;
                m_health.CanGetDamage(false);
                m_iceSparkles.Stop();
                m_hurtCount++;

                m_animator.SetTrigger(CDralaviaAnimationStrings.PotionHitHash);
            }
        }
            
        // While Hurt any rush request from health is cleared every frame, so CheckRush cannot
        // start a rush during the hurt reaction.
        if (m_curState == BossState.Hurt) m_health.ResetRush();
    }

	/// <summary>
	/// Hurt volley: WaitForAction has already sent the boss at rushSpeed toward shotPosition; once
	/// there it turns to the player and fires on a timed sequence that GetTimeByAttackSequens and
	/// CheckEndShot control.
	/// </summary>
	private void HurtAttack()
    {
		if(m_curState != BossState.HurtAttack) return;
				
		// Arrival uses a 0.3 tolerance; m_startHurtAttack keeps this setup from running again on
		// later frames.
		if(!m_startHurtAttack && Vector3.Distance(transform.position, m_movementSetting.shotPosition.position) < 0.3f)
        {
            if (CAudioManager.Instance.IsPlaying("sfx_boss_hyena_stomp_00"))
            {
                CAudioManager.Instance.Stop("sfx_boss_hyena_stomp_00");
            }

            ResetAnimation();
            m_canMove = false;
            ChangeDirection(m_player.transform.position);
            m_moveSpeed = m_movementSetting.walkSpeed + m_hurtCount * m_attackSetting.speedFactor;
			m_animator.speed = 1.0f;
			m_startHurtAttack = true;
			
			m_animator.SetTrigger(CDralaviaAnimationStrings.StartAttackHash);
			m_waitState = WaitState.AttackDelay;
			
            m_shotCount = 0;
		}
		else if(m_startHurtAttack)
        {
			float time = 0.0f;
			
			// Each step waits its own delay from the last step: step 0 starts the animation and
			// stomp sound, each later step fires one projectile to the left.
			time = GetTimeByAttackSequens();
			
			m_waitTimer += Time.deltaTime;
			if(time <= m_waitTimer)
            {
                if(m_shotCount == 0)
                {
                    m_animator.SetBool(CDralaviaAnimationStrings.HurtAttackHash, true);
                    CAudioManager.Instance.PlayAndFadeIn("sfx_boss_hyena_stomp_00", PlayType.SFX, 0);
                }
                else 
                {
                    CheckEndShot();
					Projectile projectile = Instantiate<CDralaviaProjectileHyena>(m_projectile, m_attackSetting.shotPosition.position, Quaternion.identity);
                    projectile.Initialize(gameObject, Vector2.left, Vector2.left);
                }

                m_waitTimer = 0;
                m_shotCount++;
            }
		}
	}

	/// <summary>
	/// Ends the volley after the shot tied to the current hurt count; the projectile of that call
	/// is still fired after this returns, so hurt 1 fires 2 shots, hurt 2 fires 3 and hurt 3 fires
	/// 4.
	/// </summary>
	private void CheckEndShot(){
		bool isEnd = false;
			if(m_hurtCount == 1 && m_shotCount == 2)
            {
                isEnd = true;
            }
			else if(m_hurtCount == 2 && m_shotCount == 3)
            {
                isEnd = true;
            }
			else if(m_hurtCount == 3 && m_shotCount == 4)
            {
				isEnd = true;
			}
		
		if(isEnd)
        {
			// Hands control back to WaitForAction: wait for waitAfterAttack, then walk the patrol
			// again.
			SwitchState(BossState.Wait, BossState.Walk);
			m_waitState = WaitState.AfterAttack;
			m_startHurtAttack = false;
		}
	}

	/// <summary>
	/// Delay before step m_shotCount: step 0 uses the AttackDelay wait, step 1 shotDelay, step 2 a
	/// single- or double-shot wait depending on the hurt count, step 3 waitDoubleInterval and step
	/// 4 waitSingleShot; any other count gives 0.
	/// </summary>
	private float GetTimeByAttackSequens(){
		float time = 0.0f;
		switch(m_shotCount)
        {
			case 0:
				time = GetCurrentWaitTime();
			    break;
			case 1:
				time = m_attackSetting.shotDelay;
			    break;
			case 2:
                if(m_hurtCount == 1) {
                    time = m_attackSetting.waitSingleShot;
                }
                else
                {
                    time = m_attackSetting.waitDoubleShot;
                }

				break;
			case 3: 
				time = m_attackSetting.waitDoubleInterval;
				break;
			case 4:
				time = m_attackSetting.waitSingleShot;
				break;
		}

        return time;
	}

    /// <summary>
    /// A wet boss freezes once the season becomes SeasonA and only then accepts damage; a frozen
    /// boss shakes free early if the season becomes SeasonB. Returns true only on the frame it
    /// freezes.
    /// </summary>
    private bool Frozen()
    {
        if(m_isWet && m_curState == BossState.Wet && CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Instance.SeasonA))
        {
            m_frozen = true;
            m_isWet = false;
            m_waitState = WaitState.Frozen;
            // Shake is queued as next, so after stayFrozen WaitForAction makes the boss shake and
            // rush.
            SwitchState(BossState.Frozen, BossState.Shake);
            m_health.CanGetDamage(true);
            CAudioManager.Instance.Stop("sfx_boss_hyena_stomp_00");
            return true;
        }
        else if(m_curState == BossState.Frozen && CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Instance.SeasonB))
        {
            Shake();
        }

		return false;
    }

    /// <summary>
    /// Starts a rush when health asks for one, ends it when health stops asking, and turns the end
    /// of a rush into a forced attack.
    /// </summary>
    private void CheckRush()
    {
        if (m_isWet)
        {
            // A wet boss never starts or updates a rush, and its animation runs at normal speed.
            m_animator.speed = 1.0f;
            return;
        }

        // trigger rush animation on last hurt
        if (!m_isRush && m_health.DoRush())
        {
            m_isRush = true;
            m_moveSpeed = m_movementSetting.rushSpeed;
            m_animator.speed = m_movementSetting.rushSpeed;
            // A scale x of 1 is the facing ChangeDirection uses for targets not to the right; the
            // scale is forced to 1 even when endRushPositon lies to the right.
            if (transform.localScale.x <= 0)
            {
                ChangeDirection(m_movementSetting.endRushPositon.position);
                transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
            }
        }

        if (m_isRush && !m_health.DoRush())
        {
            m_isRush = false;
            m_moveSpeed = m_movementSetting.walkSpeed + m_hurtCount * m_attackSetting.speedFactor;
            m_animator.speed = 1.0f;
        }

        // trigger attack after rush
        if (m_isRush && m_health.DoRush() && Vector3.Distance(transform.position, m_movementSetting.endRushPositon.position) < 0.2f)
        {
            // Clearing the rush request here makes the next CheckRush call leave rush mode and
            // drop back to walking speed.
            m_health.ResetRush();
            CAudioManager.Instance.Stop("sfx_boss_hyena_stomp_00");
            if (m_curState != BossState.Attack) AttackPlayer(true); 
        }
    }

    /// <summary>
    /// While the player has lost, this runs the end sequence across frames: first the defeat dialog
    /// and a retry count, then an optional hint dialog, then a return to the map scene; returning
    /// true halts the rest of Update.
    /// </summary>
    protected override bool IsPlayerDie() 
    {
        PlayerDie();
        if (m_loose)
        {
            if (!m_isDialogOpen)
            {
                // Season is reset to SeasonA so that the next attempt starts from it.
                CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Instance.SeasonA);
                m_isDialogOpen = true;
                m_playerDieDialog.OpenDialogAfterSec(1.0f, false);
                CDralaviaGameDataManager.Instance.BossHyenaTries ++;
                StopSound();
            }
            else if (m_playerDieDialog.IsDialogClose() && m_showHint)
            {
                m_isDialogOpen = true;
                m_showHint = false;
                m_hintDialog.OpenHintDialog(3);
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
    /// True once this attempt would reach the try count stored under the given static data key.
    /// </summary>
    protected override bool CheckTry(){
        return (CDralaviaGameDataManager.Instance.BossHyenaTries+1 >= CStaticDataManager.Instance.GetInt("4_3HHTutorial"));
    }

    /// <summary>
    /// Ice sparkles take priority: when _ice is true the water drops are hidden even if _water is
    /// also true.
    /// </summary>
    private void ShowParticle(bool _water, bool _ice)
    {
        m_iceSparkles.gameObject.SetActive(_ice);

        if (m_iceSparkles.gameObject.activeSelf) m_waterdrops.gameObject.SetActive(false);
        else m_waterdrops.gameObject.SetActive(_water);
    }

    /// <summary>
    /// Clears the animator bools and particles before a state applies its own, so only the new
    /// state's flags stay set.
    /// </summary>
    private void ResetAnimation()
    {
		// reset all animation triggers
		m_animator.SetBool (CDralaviaAnimationStrings.WalkHash, false);
		m_animator.SetBool (CDralaviaAnimationStrings.ProtectHash, false);
        m_animator.SetBool (CDralaviaAnimationStrings.AttackHash, false);
		// Wet is kept while frozen; SwitchState clears it itself when entering Frozen.
		if (m_curState != BossState.Frozen)m_animator.SetBool (CDralaviaAnimationStrings.WetHash, false);
        m_animator.SetBool (CDralaviaAnimationStrings.GetHitHash, false);
		m_animator.SetBool (CDralaviaAnimationStrings.HurtAttackHash, false);
        ShowParticle(false, false);

        // During a rush the rush speeds are kept; otherwise speed falls back to walkSpeed plus the
        // hurt bonus.
        if (!m_isRush)
        {
            m_moveSpeed = m_movementSetting.walkSpeed + m_hurtCount * m_attackSetting.speedFactor;
            m_animator.speed = 1.0f;
        }
    }

    /// <summary>
    /// Sets both the current state and the state to follow after the wait, then applies entry
    /// effects.
    /// </summary>
    private void SwitchState(BossState _newState, BossState _nextState)
    {
        m_curState = _newState;
        m_nextState = _nextState;
        SwitchState();
    }

	/// <summary>
	/// Entry effects run once per change of state; setting the same state again leaves the animator
	/// and m_waitTimer untouched.
	/// </summary>
	protected override void SwitchState()
    {

        if (m_curState != m_lastState)
        {
            ResetAnimation();

            switch (m_curState)
            {
                case BossState.Wait:
                    // do nothing
                    break;
                case BossState.Walk:
                    m_animator.SetBool(CDralaviaAnimationStrings.WalkHash, true);
                    break;
                case BossState.Protect:
                case BossState.ProtectWithIcicle:
                    m_animator.SetBool(CDralaviaAnimationStrings.ProtectHash, true);
                    break;
                case BossState.Attack:
                    m_animator.SetTrigger(CDralaviaAnimationStrings.StartAttackHash);
                    m_waitState = WaitState.AttackDelay;
                    break;
                case BossState.Wet:
                    m_animator.SetBool(CDralaviaAnimationStrings.WetHash, true);
                    ShowParticle(true, false);
                    CAudioManager.Instance.PlayAndFadeIn("sfx_boss_hyena_wet_00", PlayType.SFX, 0);
                    break;
                case BossState.Shake:
                    m_animator.SetBool(CDralaviaAnimationStrings.FrozenHash, false);
                    break;
                case BossState.Frozen:
                    m_animator.SetBool(CDralaviaAnimationStrings.FrozenHash, true);
                    m_animator.SetBool(CDralaviaAnimationStrings.WetHash, false);
                    ShowParticle(false, true);
                    CAudioManager.Instance.PlayAndFadeIn("sfx_boss_hyena_frozen_00", PlayType.SFX, 0);
                    break;
					case BossState.Init:
						m_animator.SetBool(CDralaviaAnimationStrings.WalkHash, true); 
						break;
                case BossState.Hurt:
                    m_animator.SetBool(CDralaviaAnimationStrings.GetHitHash, true);
                    m_animator.SetBool(CDralaviaAnimationStrings.FrozenHash, false);
                    CAudioManager.Instance.PlayAndFadeIn("sfx_boss_hyena_hit_critical_00", PlayType.SFX, 0);
                    break;
				case BossState.HurtAttack:
					m_animator.SetBool(CDralaviaAnimationStrings.WalkHash, true);
					m_animator.SetBool(CDralaviaAnimationStrings.FrozenHash, false);
					break;
            }

            m_lastState = m_curState;
            m_waitTimer = 0.0f;
        }
    }

    /// <summary>
    /// Advances m_waitTimer and, when the duration for m_waitState has passed, moves to
    /// m_nextState; Attack, ProtectWithIcicle and HurtAttack have their own handling here.
    /// </summary>
    private void WaitForAction()
    {
		if(m_curState == BossState.HurtAttack) return;
        // In SeasonB the plain shield is held for as long as the season lasts, with the timer not
        // advancing.
        if(m_curState == BossState.Protect && CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Instance.SeasonB)) return;
        // The shield collider is active only in the two protect states.
        if(m_curState != BossState.Protect && m_curState != BossState.ProtectWithIcicle) m_settings.shieldUp.GetComponent<Collider2D>().enabled = false;

        // wait for some time then start an action 
        float currentTime = GetCurrentWaitTime();
        m_waitTimer += Time.deltaTime;

        if (m_curState == BossState.Attack)
        {
            // After waitAttackDelay the swing starts once; the method then returns until the first
            // animator layer's clip has played through, and only then reaches the transition to
            // Wait below.
            if (m_waitTimer >= currentTime && !m_animator.GetBool(CDralaviaAnimationStrings.AttackHash))
            {
                m_animator.SetBool(CDralaviaAnimationStrings.AttackHash, true);
                CAudioManager.Instance.PlayAndFadeIn("sfx_boss_hyena_club_00", PlayType.SFX, 0);
                return;
            }
            else if (m_animator.GetCurrentAnimatorStateInfo(0).normalizedTime < 1.0f)
            {
                return;
            }
        }
        else if (m_curState == BossState.ProtectWithIcicle)
        {
            // With an icicle lodged the shield holds for stayWithIcicle seconds, then the icicle
            // is removed and the patrol resumes at once.
            if (m_waitTimer > m_settings.stayWithIcicle)
            {
                m_settings.shieldUp.DestroyIcicleInShield();
                SwitchState(BossState.Walk, BossState.none);
                m_canMove = true;
                return;
            }
            else
            {
                return;
            }
        }

        if (m_waitTimer >= currentTime)
        {
            // Leaving Hurt clears m_getHurt, which lets the shield and attack handlers act again.
            if (m_curState == BossState.Hurt) m_getHurt = false;
            switch (m_nextState)
            {
                case BossState.Wait:
				// SwitchState always sets m_lastState to m_curState, so this is true while the
				// boss is in Attack; the boss then waits waitAfterAttack and walks on.
				if (m_lastState == BossState.Attack)
                    {
                        SwitchState(BossState.Wait, BossState.Walk);
                        m_waitState = WaitState.AfterAttack;
                    }
                    else
                    {
                        SwitchState(BossState.Wait, BossState.none);
                    }
                    m_canMove = false;
                    break;
                case BossState.Walk:
                    SwitchState(BossState.Walk, BossState.none);
                    m_canMove = true;
                    if(!m_isRush) m_moveSpeed = m_movementSetting.walkSpeed + m_hurtCount * m_attackSetting.speedFactor;
                    break;
				// Begins the hurt volley: the boss charges at rushSpeed toward shotPosition, where
				// HurtAttack takes over.
				case BossState.HurtAttack:
					SwitchState(BossState.HurtAttack, BossState.Walk);
					m_canMove = true;
					ChangeDirection(m_movementSetting.shotPosition.position);
					m_moveSpeed = m_movementSetting.rushSpeed;
					m_animator.speed = m_movementSetting.rushSpeed;                    
                    CAudioManager.Instance.PlayAndFadeIn("sfx_boss_hyena_stomp_00", PlayType.BGM, 0);
					break;
                // After a freeze the boss shakes free, then rushes toward endRushPositon; movement
                // waits until the Shake delay ends and Walk sets m_canMove again.
                case BossState.Shake:
                    Shake();
                    m_isRush = true;
                    m_health.SetRush();
                    ChangeDirection(m_movementSetting.endRushPositon.position);
                    m_animator.speed = 2.0f;
                    m_moveSpeed = m_movementSetting.rushSpeed;
                    m_health.CanGetDamage(false);
                    break;
            }
        }
    }

    /// <summary>
    /// Maps m_waitState to its inspector duration; the Protect wait is longer when an icicle is
    /// lodged in the shield.
    /// </summary>
    private float GetCurrentWaitTime()
    {
        float currentTime = 0.0f;

        switch (m_waitState)
        {
            case WaitState.AfterIntro:
                currentTime = m_settings.waitAfterIntro;
                break;
            case WaitState.Protect:
                if (m_icicleInShield) currentTime = m_settings.stayWithIcicle;
                else currentTime = m_settings.stayInProtect;
                break;
            case WaitState.AttackDelay:
                currentTime = m_attackSetting.waitAttackDelay;
                break;
            case WaitState.AfterAttack:
                currentTime = m_attackSetting.waitAfterAttack;
                break;
            case WaitState.Wet:
                currentTime = m_settings.stayWet;
                break;
            case WaitState.Shake:
                currentTime = m_settings.delayShake;
                break;
            case WaitState.Frozen:
                currentTime = m_settings.stayFrozen;
                break;
            case WaitState.Hurt:
                currentTime = m_settings.delayHurt;
                break;
        }

        return currentTime;
    }

    /// <summary>
    /// Attacks when the player enters the shield area, or unconditionally after a rush; wet, hurt,
    /// frozen and hurt-volley states block it.
    /// </summary>
    private void AttackPlayer(bool _afterRush = false)
    {
        if (m_isWet || m_getHurt || m_curState == BossState.Frozen || m_curState == BossState.Wet 
		    || m_curState == BossState.Hurt || m_curState == BossState.HurtAttack
            )
        {
            return;
        }

        if ((m_attackSetting.shieldArea.PlayerInAttackArea() && m_curState != BossState.Attack 
			 && m_curState != BossState.ProtectWithIcicle) || _afterRush)
        {
            CDralaviaCameraManager.Instance.StopScreenShake();

            SwitchState(BossState.Attack, BossState.Wait);
            // Starting an attack drops any lodged icicle and wet status.
            m_settings.shieldUp.DestroyIcicleInShield();
            m_isWet = false;
            m_icicleInShield = false;
            m_canMove = false;
            m_waitTimer = 0;
            CAudioManager.Instance.Stop("sfx_boss_hyena_stomp_00");
        }
    }

    /// <summary>
    /// Runs once, guarded by m_die: stops the fight, plays the death effects and starts the death
    /// coroutines.
    /// </summary>
    protected override void IsDie()
    {
        if (m_health.IsDie() && !m_die)
        {
            InputManager.Instance.StopVibra();

            m_die = true;
            m_player.BehaviorState.InBossFight = false;
            StartCoroutine(PlayDieSound());

            if (InputManager.Instance)
                InputManager.Instance.StartVibra(0.4f);

            m_bossExplode.Play();
            StopPlayer(true);
            m_health.DieFlicker(20);

            StartCoroutine(Die());

            if (CDralaviaAchievementManager.Instance != null)
                CDralaviaAchievementManager.Instance.CheckBoss(3);
        }
    }

    /// <summary>
    /// Called every frame with no hit object, where SeasonB alone raises the shield, and with the
    /// hitting object when something strikes the boss; a lodged icicle upgrades the shield, and
    /// SeasonB then turns it into a wet boss.
    /// </summary>
    public void Protect(GameObject _hitObj = null)
    {
       if(m_curState == BossState.Attack || m_curState == BossState.Wet || m_curState == BossState.Frozen || m_getHurt 
			|| m_curState == BossState.HurtAttack)
        {
            return;
        }

		SimpleProjectile sProj = null;
        MeleeWeapon mWeap = null;
        bool iProj = false;

        if (_hitObj != null)
        {
            sProj = _hitObj.GetComponent<SimpleProjectile>();
            mWeap = _hitObj.GetComponent<MeleeWeapon>();
            iProj = _hitObj.GetComponent<CDralaviaIcicleHyena>() != null;
        }

        if (m_curState == BossState.Wet && _hitObj != null)
        {
            if (sProj != null || mWeap != null)
            {
                Shake();
                return;
            }
        }
        
        // An icicle in the shield during SeasonB soaks the boss: it stays wet for stayWet seconds,
        // then shakes, unless SeasonA freezes it first.
        if (m_curState == BossState.ProtectWithIcicle && m_icicleInShield 
            && CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Instance.SeasonB))
        {
            m_isWet = true;
            m_icicleInShield = false;
            SwitchState(BossState.Wet, BossState.Shake);
            m_waitState = WaitState.Wet;
            m_settings.shieldUp.DestroyIcicleInShield();
            CAudioManager.Instance.Stop("sfx_boss_hyena_stomp_00");
        }

        // Season-driven shield; m_waitState is not set here, because WaitForAction holds this
        // state while SeasonB lasts.
        if (_hitObj == null && CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Instance.SeasonB)
            && m_curState != BossState.ProtectWithIcicle && m_curState != BossState.Wet && m_curState != BossState.Shake)
        {
            SwitchState(BossState.Protect, BossState.Walk);
            m_settings.shieldUp.GetComponent<Collider2D>().enabled = true;
            m_health.ResetRush();
            m_canMove = false;
            CAudioManager.Instance.Stop("sfx_boss_hyena_stomp_00");
            CDralaviaCameraManager.Instance.StopScreenShake();
        }
        else if (_hitObj != null)
        {
            // A rushing boss ignores every hit except an icicle, and an existing icicle shield is
            // not replaced.
            if ((m_isRush && !iProj) || m_curState == BossState.ProtectWithIcicle) return;  // stop the shield if being rush hit 

            m_settings.shieldUp.GetComponent<Collider2D>().enabled = true;
            SwitchState(BossState.Protect, BossState.Walk);
            m_waitState = WaitState.Protect;
            m_canMove = false;
            CAudioManager.Instance.Stop("sfx_boss_hyena_stomp_00");
            CDralaviaCameraManager.Instance.StopScreenShake();
        }


        // An icicle hitting the raised shield sticks to it and switches to the longer
        // ProtectWithIcicle hold.
        if (m_curState == BossState.Protect && iProj)
        {
            m_icicleInShield = true;
            m_settings.shieldUp.GetComponent<Collider2D>().enabled = true;
            CAudioManager.Instance.Stop("sfx_boss_hyena_stomp_00");
            SwitchState(BossState.ProtectWithIcicle, BossState.Walk);
        }
    }

    public bool IsProtected()
    {
        return m_isInProtect;
    }

    /// <summary>
    /// Clears wet, frozen, icicle and hurt flags and blocks damage; after delayShake the boss walks
    /// again.
    /// </summary>
    private void Shake()
    {
        SwitchState(BossState.Shake, BossState.Walk);
        m_waitState = WaitState.Shake;
        m_canMove = false;
        m_isWet = false;
        m_icicleInShield = false;
        m_frozen = false;
        m_getHurt = false;
	    m_health.CanGetDamage(false);
    }

    /// <summary>
    /// Turns the boss to scale x 1 when the player is in range, unless it already faces that way,
    /// is wet or is firing the hurt volley.
    /// </summary>
    public void PlayerInArea()
    {
        if (transform.localScale.x > 0 || m_isWet || m_curState == BossState.HurtAttack)
        {
            return;
        }

        ChangeDirection(m_player.transform.position);
        transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
    }
    
	/// <summary>
	/// Screen shake and the stomp loop run only while rushing or charging for the volley; with
	/// m_canMove false the boss stays in place and shaking stops.
	/// </summary>
	private void Move()
    {
        if (!m_canMove)
        {
            CDralaviaCameraManager.Instance.StopScreenShake();
            return;
        }
        if (m_isRush || m_curState == BossState.HurtAttack)
        {
            CDralaviaCameraManager.Instance.StopScreenShake();
        }
        if (m_isRush || m_curState == BossState.HurtAttack)
        {
            CDralaviaCameraManager.Instance.StartScreenShake();

            if (!CAudioManager.Instance.IsPlaying("sfx_boss_hyena_stomp_00"))
            {
                CAudioManager.Instance.PlayAndFadeIn("sfx_boss_hyena_stomp_00", PlayType.BGM, 0);
            }
        }

        Vector3 endPos = GetCurrentMovePoint();
        // Moves at most m_moveSpeed times the frame time toward the target, so it never overshoots
        // the point.
        float step = m_moveSpeed * Time.deltaTime;
        transform.position = Vector3.MoveTowards(transform.position, endPos, step);

    }

    /// <summary>
    /// Rush and volley charge have fixed targets; otherwise the patrol advances to the next point
    /// within 0.1 units, wrapping after the last.
    /// </summary>
    private Vector3 GetCurrentMovePoint()
    {
        if (m_isRush)
        {
            return m_movementSetting.endRushPositon.position;
        }
        else if (m_curState == BossState.HurtAttack)
        {
            return m_movementSetting.shotPosition.position;
        }

        Vector3 curPoint = m_movementSetting.movePoints[m_pathIdx].position;

        if (Vector3.Distance(transform.position, curPoint) < 0.1f)
        {
            m_pathIdx += 1;
            if (m_pathIdx >= m_movementSetting.movePoints.Length)
            {
                m_pathIdx = 0;
            }
        }

        // ChangeDirection runs every patrol frame, so facing follows the current target.
        ChangeDirection(m_movementSetting.movePoints[m_pathIdx].position);
        return m_movementSetting.movePoints[m_pathIdx].position;

    }

    /// <summary>
    /// Faces the target by mirroring the x scale: -1 when the target is strictly to the right, else
    /// 1. A target that is not to the right also resets m_pathIdx to 0.
    /// </summary>
    private void ChangeDirection(Vector3 _targetPos)
    {
        if (_targetPos.x - transform.position.x > 0.0f)
        {
            transform.localScale = new Vector3(-1.0f, 1.0f, 1.0f);
        }
        else
        {
            m_pathIdx = 0;
            transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
        }
    }
    /// <summary>
    /// Stops vibration and every boss track; if the audio manager is missing, only vibration is
    /// stopped.
    /// </summary>
    protected override void StopSound()
    {
        if (InputManager.Instance)
            InputManager.Instance.StopVibra();

        if (CAudioManager.Instance == null)
            return;
        // stop all sounds
        CAudioManager.Instance.Stop("lvl_Boss_theme");
        CAudioManager.Instance.Stop("lvl_Boss_ambience");
        CAudioManager.Instance.Stop("sfx_boss_die_00");
        CAudioManager.Instance.Stop("sfx_boss_hyena_club_00");
        CAudioManager.Instance.Stop("sfx_boss_hyena_hit_critical_00");
        CAudioManager.Instance.Stop("sfx_boss_hyena_frozen_00");
        CAudioManager.Instance.Stop("sfx_boss_hyena_wet_00");
        CAudioManager.Instance.Stop("sfx_boss_hyena_stomp_00");
    }
}
