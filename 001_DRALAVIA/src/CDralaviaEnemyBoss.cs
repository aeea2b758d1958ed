/*
 * Base behaviour for a boss fight that caches the player and child Animator in Start and then
 * calls the SetConfigData hook. Subclasses fill in the empty virtual hooks for intro, state
 * switching, death checks and sound. PlayerDie reacts to the player's death once and disables the
 * boss's colliders. The Die coroutine runs the defeat sequence: it waits, fades to white, swaps
 * the scene back to season A, fades back out, returns control to the player and destroys the boss.
 * GoToMap starts the world-map transition only once, guarded by m_isWaitToLoad.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using DRALAVIA;
using MoreMountains.CorgiEngine;


public class CDralaviaEnemyBoss : MonoBehaviour 
{
	public Image						m_whiteFade;

	[Space(10)]
	public CDralaviaDialog 					m_introDialog;
	public CDralaviaDialog 					m_playerDieDialog;
	public CDralaviaDialog 					m_hintDialog;
	public CDralaviaPickupBark				m_barkItem;

	protected CDralaviaCharacterBehavior 	m_player;
	protected Animator 					m_animator;


	protected bool						m_die = false;
	protected bool						m_loose = false;

	[Space(20)]
	public float 						m_explosionTime = 3f;

	protected bool						m_isIntro = true;
	protected bool						m_isDialogOpen = false;


	protected bool						m_showHint = false;
	protected	 bool					m_isWaitToLoad = false;

	protected virtual void SetConfigData()
	{
	}


	protected virtual void Start () 
	{	
		m_isWaitToLoad = false;

		if( m_barkItem )
			m_barkItem.gameObject.SetActive( false );

		// The cast needs the game manager's player to be a CDralaviaCharacterBehavior, or it
		// throws.
		m_player = (CDralaviaCharacterBehavior)CDralaviaGameManager.GetInstance().Player;
		m_animator = transform.GetComponentInChildren<Animator>();

		SetConfigData();
	}

	protected virtual void Update()
	{
		if( m_isWaitToLoad )
			return;
	}


	protected virtual void ShowIntro()
	{
	}

	protected virtual void SwitchState()
	{
	}

	protected virtual bool IsPlayerDie()
	{
		return m_player.BehaviorState.IsDead;
	}

	protected virtual void PlayerDie()
	{
		// m_loose makes this block run once, even though PlayerDie may be called again while the
		// player stays dead.
		if( m_player.BehaviorState.IsDead && !m_loose)
		{
			m_loose = true;

			// Expects a RuntimeAnimatedColliderSwitch on the boss or a child; it is turned off
			// first so it cannot enable colliders again after the loop disables them.
			transform.GetComponentInChildren<RuntimeAnimatedColliderSwitch>().enabled = false;

			Collider2D[] col = transform.GetComponentsInChildren<Collider2D>();
			foreach(Collider2D c in col)
			{
				c.enabled = false;
			}

			// The result of CheckTry decides whether a hint is shown; the base version always
			// returns true.
			m_showHint = CheckTry();
		}
	}


	protected virtual bool CheckTry()
	{
		return true;
	}

	protected virtual void IsDie()
	{
	}

	protected virtual IEnumerator Die()
	{	
		yield return new WaitForSeconds(m_explosionTime);

		// find white fade 
		Color col = m_whiteFade.color;
		while(col.a < 1f)
		{
			// Raises alpha by 0.01 per step, about 100 steps from fully clear, each waiting at
			// least 0.015 s and one frame.
			col.a += 0.01f;
			m_whiteFade.color = col;

			yield return new WaitForSeconds(0.015f);
		}

		// stop bg/etc sounds
		StopSound();

		if( m_barkItem )
		{
			m_barkItem.gameObject.SetActive( true );
		}

		yield return new WaitForSeconds(0.3f);

		// boss image, particle off
		SpriteRenderer sr = transform.GetChild(0).GetComponent<SpriteRenderer>();
		sr.gameObject.SetActive( false );

		ParticleSystem[] partic = transform.GetComponentsInChildren<ParticleSystem>();
		foreach(ParticleSystem p in partic)
		{
			p.Stop();
		}

		// back to season A
		CDralaviaSeasonManager.Instance.SetSeason( CDralaviaSeasonManager.Instance.SeasonA );

		yield return new WaitForSeconds(0.5f);

		CDralaviaAudioMixer.Instance.SwitchSnapshot("ingame", 0.1f);
		CAudioManager.Instance.PlayAndFadeIn("sfx_bark_loop_00", PlayType.Sound, 0);

		// continue
		while(col.a > 0f)
		{
			// The fade-out uses steps of 0.02, so it takes about 50 steps of roughly one frame
			// each.
			col.a -= 0.02f;
			m_whiteFade.color = col;

			yield return new WaitForSeconds(0.001f);
		}

		// Gives input back to the player before the boss object is destroyed.
		StopPlayer( false );

		yield return new WaitForSeconds(0.2f);

		Destroy(gameObject);
	}

	protected virtual void StopPlayer(bool _stop)
	{
		InputManager.Instance.m_dialogOpen = _stop;

		m_player.BehaviorState.IsOutro = _stop;
		m_player.StopRunning();
	}

	protected virtual void SetFacing()
	{
		Vector3 localScale = this.transform.localScale;
		// A player standing at the same x as the boss, or to its left, gives scale x of 1.
		if(m_player.transform.position.x <= this.transform.position.x)
			localScale.x = 1;
		else
			localScale.x = -1;

		// apply scale
		this.transform.localScale = localScale;
	}

	protected virtual void StopSound()
	{
	}

	protected IEnumerator PlayDieSound()
	{
		CDralaviaAudioMixer.Instance.SwitchSnapshot("boss_death", 0.3f);

		yield return new  WaitForSeconds(0.3f);

		CAudioManager.Instance.PlayAndFadeIn("sfx_boss_die_00", PlayType.Sound, 0);
	}

	private void OnDestroy()
	{
		// Runs the StopSound hook again when the boss is destroyed, so subclass sounds stop even
		// outside Die.
		StopSound();
	}

	/// <summary>
	/// Reads a tuning float from static data by its key name.
	/// </summary>
	public float DifficultyFactor( string _StaticName )
	{
		return CStaticDataManager.Instance.GetFloat( _StaticName );
	}

	public bool IsDead()
	{
		return m_die;
	}

	protected void GoToMap( CLogic _sceneLogic )
	{
		if( !m_isWaitToLoad )
		{
			m_isWaitToLoad = true;
			StartCoroutine( GoToWorldMap( _sceneLogic ) );
		}
	}

	private IEnumerator GoToWorldMap( CLogic _sceneLogic )
	{
		// After a 0.1 s delay, removes the scene logic and the HUD logic before the map is loaded.
		yield return new WaitForSeconds( 0.1f );
		CLogicManager.Instance.RemoveLogic( _sceneLogic );
		CLogicManager.Instance.RemoveLogic( CLogicManager.Instance.GetLogicBySceneName("HUD") );

		CDralaviaGameManager.GetInstance().GotoMap();
	}
}
