/*
 * Runs a boss that patrols a path, dashes at the player, is stunned, hurt, fires a spread of shots
 * and dies. Update first handles pause, player death and a 10-second watchdog, then picks the next
 * state and lets SwitchState run that state's entry actions once when m_curState differs from
 * m_lastState. The per-state movers (Attack, GoBackToLastPos, PushBack, GoToCircleShotPosition)
 * are called every frame, and each one returns early unless its own state is current. The
 * coroutines GetHurt, DoCircliShot and Die drive the timed sequences and hand control back by
 * changing m_curState or the shared flags.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using DRALAVIA;
using CameraTransitions;
using MoreMountains.CorgiEngine;

[System.Serializable]
public class CDralaviaEnemyWildWasp : CDralaviaEnemyBoss
{
	/// <summary>
	/// Tuning for the dash and the circle shot; speedFactor is added to attackSpeed and to the path
	/// speed after every circle shot.
	/// </summary>
	public AttackSettings m_attackSettings;
	[Space(10)]
	public float m_pushBackSpeed = 3;

	[Space(10)]
	public Transform[] m_ItemSpawnPoints;
	public GameObject[] m_spawnItems;

	public Transform m_hitTargetPoint;
	// m_player from CDralaviaEnemyBoss and CorgiMonoBehaviour

	private Vector3 m_lastPlayerPos = Vector3.zero;
	private Vector3 m_lastPos = Vector3.zero;
	public CDralaviaWind m_windZone;
	/// <summary>
	/// m_lastState starts as none, so the first SwitchState always runs the Idle entry actions.
	/// </summary>
	private BossState m_lastState, m_curState;

	private bool m_canAttack = true;
	/// <summary>
	/// Watchdog limit in seconds: m_resetWaitTime is zeroed only when SwitchState sees a state
	/// change, so a state that lasts this long is forced back to Idle.
	/// </summary>
	private float m_resetTimer = 10.0f;

	private CDralaviaWildWaspPathMovement m_pathMove;
	private CDralaviaHealthWildWasp m_health;
	private CameraTransition m_cameraTransition;

	/// <summary>
	/// Seconds counted only while m_canAttack is true; once it passes timeToAttack, an attack
	/// starts.
	/// </summary>
	private float m_timer = 0;

	// state variables
	private bool m_attack;
	/// <summary>
	/// True from Dizzy→Hurt until GetHurt ends; it holds GoToCircleShotPosition back while the
	/// scale pulse plays.
	/// </summary>
	private bool m_hurtAnim;
	/// <summary>
	/// Set when a camera transition ends and cleared whenever SeasonA is current.
	/// </summary>
	private bool m_canPushBack;
	private bool m_soundStart;

	/// <summary>
	/// Number of finished circle shots; it scales the projectile speed bonus.
	/// </summary>
	private int m_hurtCount;
	private float m_resetWaitTime = 0;

	/// <summary>
	/// Time.time at which the intro ends, one second after the intro dialog closes.
	/// </summary>
	private float m_waitSec = 0;
	private bool m_dizzySoundStopped = false;
	/// <summary>
	/// Set only once Die has turned the wind zone back on, so Update stops hiding it.
	/// </summary>
	private bool m_windRestored = false;

	private float m_waitAfterAttack;
	private float m_waitBeforAttack;

	#region m_attackSettingType

	[System.Serializable]
	public class AttackSettings
	{
		public Vector3 offset;
		public CDralaviaProjectileWildWasp projectile;
		public Transform spawnPoint, circleShotPosition;

		/// <summary>
		/// The timer trigger ignores distance, while the distance trigger fires at once but needs
		/// m_canAttack.
		/// </summary>
		public float timeToAttack = 3;
		public float distanceToAttack = 2;
		public float attackSpeed = 2;
		/// <summary>
		/// waitToAttack is the wind-up before the dash moves; waitOnAttackPoint is the hover time
		/// once the target is reached.
		/// </summary>
		public float waitToAttack = 1;
		public float waitOnAttackPoint = 1;
		public float waitAfterCircleShot = 1;

		[Space(10)]
		public float circliShotInterval = 0.5f;

		public float speedFactor = 0.2f;
	}
	#endregion

	protected override void SetConfigData()  // from CDralaviaEnemy
	{
		// Difficulty 1 scales by DifficultyFactor; for example, a dizzyTime of 4 with a factor of
		// 0.5 becomes 6, and a speedFactor of 0.2 becomes 0.1.
		if (CDralaviaGameDataManager.Instance.Difficulty == 1)
		{
			m_health.m_dizzyTime += m_health.m_dizzyTime * DifficultyFactor("BossWaspEasyDizzy");
			m_attackSettings.speedFactor -= m_attackSettings.speedFactor * DifficultyFactor("BossWaspEasySpeed");
		}
	}

	protected override void Start()  // overridden from CDralaviaEnemyBoss
	{
		// m_health is fetched before base.Start so it is already set if the base start-up uses it.
		m_health = transform.GetComponentInChildren<CDralaviaHealthWildWasp>();

		base.Start();
		m_pathMove = GetComponent<CDralaviaWildWaspPathMovement>();
		m_curState = BossState.Idle;
		m_lastState = BossState.none;

		m_cameraTransition = FindObjectOfType<CameraTransition>();

		// Without a CameraTransition the event is never subscribed, m_canPushBack stays false, and
		// PushBack never moves the boss.
		if (m_cameraTransition == null)
		{
			Debug.LogWarning("CameraTransition not found.");
			return;
		}

		m_cameraTransition.transitionEndEvent += CameraTransitionEndEvent;
	}

	protected override void Update()  // overridden from CDralaviaEnemyBoss
	{
		// The stun sound is stopped on every paused frame, and the flag lets CheckDizzy restart it
		// on resume if the boss is still dizzy.
		if (CDralaviaGameManager.GetInstance().Paused)
		{
			CAudioManager.Instance.Stop("sfx_boss_wasp_stun_00");
			m_dizzySoundStopped = true;
			return;
		}

		if (IsPlayerDie())
		{
			return;
		}

		CheckResetConditions();

		// Order matters: the attack trigger is set before CheckDizzy, so Dizzy or Hurt wins in the
		// same frame, and SwitchState applies entry actions before the movers act.
		if (!m_die && !m_isIntro)
		{
			if (m_health.IsDie())
			{
				IsDie();
			}

			if (CanAttackPlayer())
			{
				m_curState = BossState.Attack;
			}

			CheckDizzy();

			SwitchState();

			Attack();
			GoBackToLastPos();

			SetFacing();

			PushBack();
			GoToCircleShotPosition();

		}
		else if (m_die && !m_windRestored && m_windZone.transform.parent.gameObject.activeSelf)
		{
			m_windZone.transform.parent.gameObject.SetActive(false);
		}

		ShowIntro();
	}

	#region Local functions

	private void CheckResetConditions()
	{
		// The reset sets m_lastState to none, so the next SwitchState reruns the Idle entry and
		// zeroes this counter.
		m_resetWaitTime += Time.deltaTime;
		if (m_resetWaitTime >= m_resetTimer)
		{
			CDralaviaDebug.LogError(string.Format("attack='{0}', canAttack='{1}', m_curState='{2}', m_lastState='{3}'", m_attack, m_canAttack, m_curState, m_lastState));
			m_curState = BossState.Idle;
			m_lastState = BossState.none;
			m_timer = 0;
			m_attack = false;
			m_canAttack = true;
		}
	}


	protected override bool IsPlayerDie()
	{
		PlayerDie();
		if (m_loose)
		{
			// Player death is handled only outside Hurt and Dizzy; in those states this returns
			// false and the boss logic goes on.
			if (
				m_curState != BossState.Hurt &&
				m_curState != BossState.Dizzy
			)
			{
				m_animator.SetBool(CDralaviaAnimationStrings.AttackHash, false);
				m_animator.SetBool("Dizzy", false);
				m_animator.SetBool("GetHit", false);
				m_animator.SetBool("Die", false);

				// On the first frame the death dialog opens once and the try count goes up; later
				// frames show a pending hint, then leave for the map once both dialogs are closed.
				if (!m_isDialogOpen)
				{
					StopSound();
					CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Instance.SeasonA);
					m_isDialogOpen = true;
					m_playerDieDialog.OpenDialogAfterSec(1.0f);
					++CDralaviaGameDataManager.Instance.BossWaspTries;
					m_pathMove.enabled = false;
				}
				else if (m_playerDieDialog.IsDialogClose() && m_showHint)
				{
					m_isDialogOpen = true;
					m_showHint = false;
					m_hintDialog.OpenHintDialog(1);
				}
				else if (m_playerDieDialog.IsDialogClose() && m_hintDialog.IsDialogClose())
				{
					GoToMap(CLogicManager.Instance.GetLogicBySceneName(UnityEngine.SceneManagement.SceneManager.GetActiveScene().name));
				}
				return true;
			}
		}

		return false;
	}

	protected override bool CheckTry()
	{
		// With a threshold of 3, two earlier tries give 2+1 ≥ 3, so this is true.
		return CDralaviaGameDataManager.Instance.BossWaspTries + 1 >= CStaticDataManager.Instance.GetInt("2_3WWTutorial");
	}

	protected override void ShowIntro()
	{
		// The intro dialog opens while the player is held; when it closes, the music starts,
		// InBossFight is set, and one second later the player is released.
		if (m_isIntro)
		{
			StopPlayer(true);

			if (m_isDialogOpen && m_introDialog.IsDialogClose())
			{
				CAudioManager.Instance.PlayAndFadeIn("lvl_Boss_theme", PlayType.SFX_FADE);
				CAudioManager.Instance.PlayAndFadeIn("lvl_Boss_ambience", PlayType.SFX_FADE);
				m_isDialogOpen = false;
				m_player.BehaviorState.InBossFight = true;
				m_waitSec = Time.time + 1.0f;
			}
			else if (!m_isDialogOpen && !m_player.BehaviorState.InBossFight)
			{
				m_introDialog.OpenDialogAfterSec(1.0f);
				m_isDialogOpen = true;
			}

			if (m_player.BehaviorState.InBossFight && m_waitSec <= Time.time)
			{
				m_isIntro = false;
				StopPlayer(false);
			}
		}
	}

	protected override void SwitchState()
	{
		if (m_lastState != m_curState)
		{
			// Any state change restarts the watchdog.
			m_resetWaitTime = 0;

			switch (m_curState)
			{
				case BossState.Idle:
					m_health.ResetHurt();
					m_pathMove.enabled = true;
					m_lastPlayerPos = Vector3.zero;
					m_health.CanGetDamage(false);
					m_canAttack = true;
					break;
				case BossState.Attack:
					// The x offset is mirrored when the player is to the right; an offset (1, 0.5)
					// targets player+(-1, 0.5) on the right and player+(1, 0.5) on the left.
					if (m_player.transform.position.x > transform.position.x)
					{
						m_lastPlayerPos = m_player.transform.position + new Vector3(-m_attackSettings.offset.x, m_attackSettings.offset.y, 0);
					}
					else
					{
						m_lastPlayerPos = m_player.transform.position + m_attackSettings.offset;
					}
					m_attack = true;
					m_timer = 0;
					m_canAttack = false;
					m_pathMove.enabled = false;
					// Kept so that GoBackToLastPos returns to where the dash began.
					m_lastPos = transform.position;
					m_waitBeforAttack = 0;
					CAudioManager.Instance.PlayAndFadeIn("sfx_boss_wasp_prepare_attack_00", PlayType.SFX);
					break;
				case BossState.GoBackToPath:
					CAudioManager.Instance.Stop("sfx_boss_wasp_stun_00");
					m_attack = false;
					m_lastPlayerPos = Vector3.zero;
					m_health.CanGetDamage(false);
					m_animator.SetBool("Dizzy", false);
					m_animator.SetBool(CDralaviaAnimationStrings.AttackHash, m_attack);
					break;
				case BossState.Dizzy:
					m_animator.SetBool("Dizzy", true);
					m_health.CanGetDamage(false);
					CAudioManager.Instance.PlayAndFadeIn("sfx_boss_wasp_stun_00", PlayType.SFX_FADE);
					m_dizzySoundStopped = false;
					break;
				case BossState.Hurt:
					m_animator.SetBool(CDralaviaAnimationStrings.AttackHash, false);
					m_animator.SetBool("GetHit", true);
					m_animator.SetBool("Dizzy", false);
					m_health.CanGetDamage(false);
					SpawnItems();
					CAudioManager.Instance.Stop("sfx_boss_wasp_stun_00");
					CAudioManager.Instance.PlayAndFadeIn("sfx_boss_wasp_hit_critical_00", PlayType.SFX);
					// GoToCircleShotPosition moves only after GetHurt clears m_hurtAnim.
					StartCoroutine(GetHurt());
					break;
				case BossState.CircleShot:
					m_health.CanGetDamage(false);
					m_animator.SetBool("Dizzy", false);
					m_animator.SetBool("GetHit", false);
					m_pathMove.enabled = false;
					m_attack = false;
					m_animator.SetBool(CDralaviaAnimationStrings.AttackHash, false);
					// DoCircliShot sets the state back to Idle when it finishes.
					StartCoroutine(DoCircliShot());
					break;
			}

			m_lastState = m_curState;
		}
	}

	private IEnumerator GetHurt()
	{
		// When already dead, this waits one frame and goes on; the scale loops below are then
		// skipped.
		if (m_die)
		{
			yield return null;
		}

		RuntimeAnimatedColliderSwitch colSwitch = transform.GetComponentInChildren<RuntimeAnimatedColliderSwitch>();
		if (colSwitch)
		{
			colSwitch.enabled = false;
		}

		Collider2D[] colliders = transform.GetComponentsInChildren<Collider2D>();
		foreach (Collider2D col in colliders)
		{
			col.enabled = false;
		}

		// The first child grows by 0.1 every 0.04 s until x passes 1.9 and snaps to 2, then
		// shrinks the same way until it is below 1.1 and snaps to 1.
		Vector3 lscale = transform.GetChild(0).localScale;
		Vector3 scaleFactor = new Vector3(0.1f, 0.1f, 0.1f);
		// increase scale
		while (!m_die)
		{
			if (lscale.x > 1.9f)
			{
				lscale = new Vector3(2.0f, 2.0f, 2.0f);
				break;
			}

			lscale += scaleFactor;
			transform.GetChild(0).localScale = lscale;

			yield return new WaitForSeconds(0.04f);
		}
		transform.GetChild(0).localScale = lscale;

		// reset to normal scale
		while (!m_die)
		{
			if (lscale.x < 1.1f)
			{
				lscale = Vector3.one;
				break;
			}

			lscale -= scaleFactor;
			transform.GetChild(0).localScale = lscale;

			yield return new WaitForSeconds(0.04f);
		}
		transform.GetChild(0).localScale = lscale;

		if (colSwitch)
		{
			colSwitch.enabled = true;
		}

		// Clearing m_hurtAnim after this pause lets GoToCircleShotPosition start moving.
		yield return new WaitForSeconds(0.5f);
		m_canAttack = false;
		m_pathMove.enabled = false;
		m_hurtAnim = false;
		yield return null;
	}

	protected override void IsDie()
	{
		// The guard keeps the death sequence from running twice.
		if (m_die)
		{
			return;
		}

		m_die = true;
		if (InputManager.Instance)
		{
			InputManager.Instance.StopVibra();
		}
		m_player.BehaviorState.InBossFight = false;
		m_windZone.transform.parent.gameObject.SetActive(false);
		m_animator.SetBool(CDralaviaAnimationStrings.AttackHash, false);
		m_animator.SetBool("Dizzy", false);
		m_animator.SetBool("GetHit", false);
		m_animator.SetBool("Die", true);

		StartCoroutine(PlayDieSound());

		if (InputManager.Instance)
		{
			InputManager.Instance.StartVibra(0.4f);
		}
		transform.GetComponentInChildren<ParticleSystem>().Play();
		StopPlayer(true);
		StartCoroutine(Die());
		CDralaviaAchievementManager.Instance?.CheckBoss(1);
	}

	protected override IEnumerator Die()
	{
		// The fade-in adds 0.01 alpha per wait, about 100 steps from 0; the fade-out removes 0.02
		// per wait.
		yield return new WaitForSeconds(m_explosionTime);

		Color col = m_whiteFade.color;
		while (col.a < 1.0f)
		{
			col.a += 0.01f;
			m_whiteFade.color = col;

			yield return new WaitForSeconds(0.015f);
		}

		StopSound();
		yield return new WaitForSeconds(0.2f);

		if (m_barkItem)
		{
			m_barkItem.gameObject.SetActive(true);
		}

		// Only the first SpriteRenderer found in the children is hidden.
		SpriteRenderer sr = transform.GetComponentInChildren<SpriteRenderer>();
		sr.gameObject.SetActive(false);
		CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Instance.SeasonA);

		yield return new WaitForSeconds(0.2f);
		CDralaviaAudioMixer.Instance.SwitchSnapshot("ingame");
		CAudioManager.Instance.PlayAndFadeIn("sfx_bark_loop_00", PlayType.SFX_FADE);

		while (col.a > 0)
		{
			col.a -= 0.02f;
			m_whiteFade.color = col;
			yield return new WaitForSeconds(0.001f);
		}

		StopPlayer(false);
		// This must be set before the wind zone is reactivated; otherwise Update would hide it
		// again the next frame.
		m_windRestored = true;
		m_windZone.transform.parent.gameObject.SetActive(true);

		yield return new WaitForSeconds(0.2f);

		Destroy(gameObject);
	}


	private void SpawnItems()
	{
		if (m_die)
		{
			return;
		}

		// lastIndex stops the same point being picked twice in a row when more than one exists;
		// there must be at least one spawn point.
		int lastIndex = -1;
		for (int i = 0; i < m_spawnItems.Length; i++)
		{
			int index = Random.Range(0, m_ItemSpawnPoints.Length);
			while (index == lastIndex && m_ItemSpawnPoints.Length > 1)
			{
				index = Random.Range(0, m_ItemSpawnPoints.Length);
			}
			lastIndex = index;

			Vector3 pos = m_ItemSpawnPoints[index].position;
			// For a point at x=10, the target x falls between 8 and 11; the item itself appears at
			// the boss and moves there if it has a mover.
			float posx = Random.Range(pos.x - 2.0f, pos.x + 1.0f);
			Vector3 newPos = new Vector3(posx, pos.y, 0.0f);
			GameObject item = Instantiate(m_spawnItems[i], this.transform.position, Quaternion.identity);
			CDralaviaMoveItemToPosition moveItem = item.GetComponent<CDralaviaMoveItemToPosition>();

			if (moveItem)
			{
				moveItem.GoToPosition(newPos);
			}
		}
	}

	private bool CanAttackPlayer()
	{
		if (m_canAttack)
		{
			m_timer += Time.deltaTime;
		}

		// && binds tighter than ||, so the timer trigger ignores m_canAttack but the distance
		// trigger needs it; both need m_attack false.
		return m_attack == false && (m_timer > m_attackSettings.timeToAttack || Vector2.Distance(m_player.transform.position, transform.position) < m_attackSettings.distanceToAttack && m_canAttack);
	}

	private void CheckDizzy()
	{
		// Dizzy becomes Hurt when health reports a hit, stays Dizzy while health is dizzy, and
		// goes to GoBackToPath once dizziness ends.
		if (m_curState == BossState.Dizzy && m_health.GetHurt())
		{
			m_hurtAnim = true;
			m_curState = BossState.Hurt;
			m_canAttack = false;
			m_timer = 0;
		}
		else if (m_health.IsDizzy())
		{
			if (m_dizzySoundStopped)
			{
				CAudioManager.Instance.PlayAndFadeIn("sfx_boss_wasp_stun_00", PlayType.SFX_FADE);
				m_dizzySoundStopped = false;
			}

			m_curState = BossState.Dizzy;
			m_pathMove.enabled = false;
			m_timer = 0;
		}
		else if (!m_health.IsDizzy() && m_lastState == BossState.Dizzy)
		{
			m_curState = BossState.GoBackToPath;
			m_timer = 0;
		}
	}

	private IEnumerator DoCircliShot()
	{
		int shotCount = 0;
		// Shots 0–6 sweep from right-down through down, left and up to right-up; each direction is
		// normalized before use.
		Vector2 shotDir = GetShotDirection(shotCount);
		yield return new WaitForSeconds(0.3f);

		while (shotCount < 7)
		{
			if (m_attackSettings.projectile != null)
			{
				Projectile projectileObject = Instantiate(m_attackSettings.projectile, m_attackSettings.spawnPoint.position, transform.rotation);
				// With speedFactor 0.2 and m_hurtCount 2, each shot is 0.4 faster.
				projectileObject.Speed += m_hurtCount * m_attackSettings.speedFactor;
				projectileObject.Initialize(this.gameObject, shotDir.normalized, Vector2.left);
			}
			CAudioManager.Instance.PlayAndFadeIn("sfx_boss_wasp_projectile_00", PlayType.SFX);

			shotCount++;
			shotDir = GetShotDirection(shotCount);
			yield return new WaitForSeconds(m_attackSettings.circliShotInterval);
		}

		yield return new WaitForSeconds(m_attackSettings.waitAfterCircleShot);
		// These speed-ups add up with each circle shot.
		m_attackSettings.attackSpeed += m_attackSettings.speedFactor;
		m_pathMove.Speed += m_attackSettings.speedFactor;
		m_curState = BossState.Idle;
		m_hurtCount++;

		// This switches after the third circle shot.
		if (m_hurtCount > 2)
		{
			m_pathMove.m_switchSound = true;
		}
	}

	private Vector2 GetShotDirection(int _shotID)
	{
		Vector2 dir = Vector2.zero;

		// Ids outside 0–6 give Vector2.zero; id 7 is computed after the last shot and not fired.
		switch (_shotID)
		{
			case 0: dir = new Vector2(1, -1); break; //ShotDirection.RightDown
			case 1: dir = new Vector2(0, -1); break; //ShotDirection.Down
			case 2: dir = new Vector2(-1, -1); break; //ShotDirection.LeftDown
			case 3: dir = new Vector2(-1, 0); break; //ShotDirection.Left
			case 4: dir = new Vector2(-1, 1); break; //ShotDirection.LeftUp
			case 5: dir = new Vector2(0, 1); break; //ShotDirection.Up
			case 6: dir = new Vector2(1, 1); break; //ShotDirection.RightUp
		}
		return dir;
	}


	protected override void SetFacing()  // overridden from CDralaviaEnemyBoss
	{
		// Facing is frozen while Dizzy or attacking.
		if (m_curState == BossState.Dizzy || m_curState == BossState.Attack)
		{
			return;
		}

		base.SetFacing();
	}

	private void PushBack()
	{
		// The push needs an armed transition, the Dizzy state and SeasonB together; SeasonA
		// disarms it until the next transition ends.
		if (m_canPushBack && m_curState == BossState.Dizzy && CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Instance.SeasonB))
		{
			m_attack = false;
			m_animator.SetBool(CDralaviaAnimationStrings.AttackHash, m_attack);
			float speed = m_pushBackSpeed * Time.deltaTime;
			transform.position = Vector3.MoveTowards(transform.position, m_hitTargetPoint.position, speed);
		}

		if (CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Instance.SeasonA))
		{
			m_canPushBack = false;
		}
	}
	#endregion


	#region old attack methods

	protected void Attack()
	{
		if (!m_attack || m_curState != BossState.Attack)
		{
			InputManager.Instance.StopVibra();
			m_animator.SetBool(CDralaviaAnimationStrings.AttackHash, false);
			return;
		}

		m_animator.SetBool(CDralaviaAnimationStrings.AttackHash, m_attack);
		// The boss takes damage only here; every state entry in SwitchState turns damage off.
		m_health.CanGetDamage(true);

		if (m_waitBeforAttack < m_attackSettings.waitToAttack)
		{
			m_waitBeforAttack += Time.deltaTime;
			return;
		}

		// Within 0.3 units the boss hovers for waitOnAttackPoint, then heads back.
		if (Vector3.Distance(transform.position, m_lastPlayerPos) < 0.3f)
		{
			m_waitAfterAttack += Time.deltaTime;
			CAudioManager.Instance.Stop("sfx_boss_wasp_attack_00");
			if (m_waitAfterAttack >= m_attackSettings.waitOnAttackPoint)
			{
				m_curState = BossState.GoBackToPath;
				m_soundStart = false;
			}
			InputManager.Instance.StopVibra();
		}
		else
		{
			if (m_soundStart == false)
			{
				m_soundStart = true;
				CAudioManager.Instance.PlayAndFadeIn("sfx_boss_wasp_attack_00", PlayType.SFX);
			}
			float speed = m_attackSettings.attackSpeed * Time.deltaTime;
			transform.position = Vector3.MoveTowards(transform.position, m_lastPlayerPos, speed);
			InputManager.Instance.StartVibra(0.5f);
			// Reset so that only continuous time at the target counts.
			m_waitAfterAttack = 0;
		}
	}

	private void GoBackToLastPos()
	{
		if (m_curState != BossState.GoBackToPath)
		{
			return;
		}

		// When it is back within 0.3 units, patrol and attacks resume from Idle.
		if (Vector3.Distance(transform.position, m_lastPos) > 0.3f)
		{
			float speed = m_attackSettings.attackSpeed * Time.deltaTime;
			transform.position = Vector3.MoveTowards(transform.position, m_lastPos, speed);
		}
		else 
		{
			m_canAttack = true;
			m_pathMove.enabled = true;
			m_curState = BossState.Idle;
		}
	}

	private void GoToCircleShotPosition()
	{
		if (m_curState != BossState.Hurt || m_die || m_hurtAnim)
		{
			return;
		}

		if (Vector3.Distance(transform.position, m_attackSettings.circleShotPosition.position) > 0.3f)
		{
			float speed = m_attackSettings.attackSpeed * Time.deltaTime;
			transform.position = Vector3.MoveTowards(transform.position, m_attackSettings.circleShotPosition.position, speed);
		}
		else
		{
			m_curState = BossState.CircleShot;
		}
	}
	#endregion

	private void CameraTransitionEndEvent(CameraTransitionEffects obj)
	{
		m_canPushBack = true;
	}

	protected override void StopSound()
	{
		if (InputManager.Instance)
		{
			InputManager.Instance.StopVibra();
		}

		if (CAudioManager.Instance != null)
		{
			CAudioManager.Instance.Stop("lvl_Boss_theme");
			CAudioManager.Instance.Stop("lvl_Boss_ambience");
			CAudioManager.Instance.Stop("sfx_boss_die_00");
			CAudioManager.Instance.Stop("sfx_boss_wasp_attack_00");
			CAudioManager.Instance.Stop("sfx_boss_wasp_prepare_attack_00");
			CAudioManager.Instance.Stop("sfx_boss_wasp_stun_00");
			CAudioManager.Instance.Stop("sfx_boss_wasp_hit_critical_00");
		}
	}

	/// <summary>
	/// none is used only as the starting m_lastState.
	/// </summary>
	public enum BossState
	{
		none,
		Idle,
		Attack,
		Dizzy,
		CircleShot,
		Hurt,
		GoBackToPath
	}
}
