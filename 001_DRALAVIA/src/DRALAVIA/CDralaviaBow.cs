/*
 * Fires four kinds of arrows, each with its own projectile, mana cost and list of fire rates.
 * Consecutive shots loop through the active rate list, each entry being the delay before the next
 * shot, and a pause of the reset window without firing starts the list over. Callers check
 * IsFireReady, spawn GetProjectile, then call ProjectileFired, which restarts the timers, advances
 * the rate and takes mana. Live boomerangs sit in a static list shared by every bow, and
 * SubProjectile removes them.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace DRALAVIA
{
	public class CDralaviaBow : Weapon
	{
	    public enum ArrowType
	    {
		    Standard,
		    Spread,
		    Fire,
		    Boomerang,
		    /// <summary>
		    /// No switch in this class handles NonPlayer, so it gets the Standard projectile and
		    /// mana cost through the default branches.
		    /// </summary>
		    NonPlayer =10,
	    }
        
	    #region Variables
	    /// <summary>
	    /// Counting skips null entries, and destroyed Unity objects compare equal to null, so a
	    /// destroyed boomerang still listed no longer counts toward MaxProjectilesBlue.
	    /// </summary>
	    public static List<CDralaviaProjectileBoomerang> ProjectilesBoomerang = new List<CDralaviaProjectileBoomerang>();
	    public Projectile ProjectileGreen;
	    public Projectile ProjectileRed;
	    public Projectile ProjectileBlue;

	    public ArrowType CurrentType = ArrowType.Standard;
	    
	    // Dark & Light Arrow Variables
	    public float[] FireRates;
	    public float   FireRateReset;
	    public float   Mana;
	    
	    // Spread Arrow Variables
	    public float[] FireRatesGreen;
	    public float FireRateResetGreen;
	    public float ManaGreen;
	    
	    // Fire Arrow Variables:
	    public float[] FireRatesRed;
	    public float FireRateResetRed;
	    public float ManaRed;
		
	    // Boomerang Arrow Variables:
	    public float[] FireRatesBlue;
	    public float FireRateResetBlue;
	    public float ManaBlue;
	    public int MaxProjectilesBlue;
		
	    /// <summary>
	    /// Index into m_CurrentFireRates of the delay currently held in FireRate.
	    /// </summary>
	    protected int m_ProjectileIndex;
	    /// <summary>
	    /// Both timers count seconds since the last shot; the second is compared against
	    /// m_CurrentFireRateReset to restart the rate sequence.
	    /// </summary>
	    protected float m_fireTimer;
	    protected float m_FireTimerReset;
	    protected CCategorizedAudio m_playedSound;
	    /// <summary>
	    /// Holds the same array object as one of the four per-type lists, not a copy, so changes
	    /// through either are shared.
	    /// </summary>
	    public float[] m_CurrentFireRates;
	    public float   m_CurrentFireRateReset;
        
	    protected CDralaviaCharacterBehavior m_character;

	    #endregion
	    
	    #region MonoBehaviour

	    public int ProjectileIndex
	    {
		    get { return m_ProjectileIndex; }
	    }
	    protected override void Start()
	    {
			base.Start();

		    // Only the standard list is loaded from static data, and it must have exactly three
		    // slots; the other three lists come from the inspector.
		    if (FireRates == null || FireRates.Length != 3)
		    {
			    FireRates = new float[3];
		    }

		    FireRates[0] = CStaticDataManager.Instance.GetFloat("ArrowWhiteFireRate1");
		    FireRates[1] = CStaticDataManager.Instance.GetFloat("ArrowWhiteFireRate2");
		    FireRates[2] = CStaticDataManager.Instance.GetFloat("ArrowWhiteFireRate3");

		    FireRateReset = CStaticDataManager.Instance.GetFloat("ArrowWhiteFirerateReset");

		    Mana = GetManaCosts(ArrowType.Standard);
		    ManaGreen = GetManaCosts(ArrowType.Spread);
		    ManaRed = GetManaCosts(ArrowType.Fire);
		    ManaBlue = GetManaCosts(ArrowType.Boomerang);

		    ResetProjectiles();

		    // The cast yields null when the player isn't a CDralaviaCharacterBehavior; IsFireReady
		    // reads ManaFox from it, and SubMana skips deduction while it is null.
		    m_character = GameManager.Instance.Player as CDralaviaCharacterBehavior;
		    m_CurrentFireRates = FireRates;
		    m_CurrentFireRateReset = FireRateReset;
	    }

	    public override void SetGunFlamesEmission(bool state)
	    {
		    if (GunFlames == null)
		    {
			    return;
		    }
		    
		    base.SetGunFlamesEmission(state);
	    }

	    public override void SetGunShellsEmission(bool state)
	    {
		    if (GunShells == null)
		    {
			    return;
		    }
		    
		    base.SetGunShellsEmission(state);
	    }

	    /// <summary>
	    /// Example with FireRate 0.3 and a reset window of 1.0: both timers grow after a shot, and
	    /// once both pass their limits ResetProjectiles runs on every idle frame, putting the index
	    /// back to 0 with no further change.
	    /// </summary>
	    protected virtual void Update()
	    {
		    if (m_fireTimer <= FireRate)
		    {
			    m_fireTimer += Time.deltaTime;
		    }

		    if (m_FireTimerReset <= m_CurrentFireRateReset)
		    {
			    m_FireTimerReset += Time.deltaTime;
		    }

		    // if player hasn't fired in the last x seconds -> reset Projectiles
		    if (m_FireTimerReset >= m_CurrentFireRateReset && m_fireTimer >= FireRate)
		    {
			    ResetProjectiles();
		    }
	    }

	    /// <summary>
	    /// Checks run in order: boomerang cap, mana, cooldown. Too little mana plays the no-mana
	    /// sound even during cooldown, while a full boomerang cap returns silently.
	    /// </summary>
	    public bool IsFireReady()
	    {
			if (CurrentType == ArrowType.Boomerang)
			{
				int curCount = GetCurrentBoomerangCount();

				if (curCount >= MaxProjectilesBlue)
				{
					return false;
				}
			}

			if (m_character.ManaFox < GetMana(CurrentType))
			{
				CAudioManager.Instance.PlayAndFadeIn("sfx_ply_shoot_no_mana_00", PlayType.OneShot);
				return false;
			}

		    if (m_fireTimer >= FireRate)
		    {
			    return true;
		    }
		    
		    return false;
	    }

	    public int GetCurrentBoomerangCount()
	    {
		    int count = 0;
		    
		    foreach (CDralaviaProjectileBoomerang boomerang in ProjectilesBoomerang)
		    {
				if (boomerang != null)
				{
					count++;
				}
		    }
					
		    return count;
	    }
	    
	    /// <summary>
	    /// Example with rates 0.2, 0.4, 0.8 at index 0: firing zeroes both timers, moves to index 1
	    /// and sets FireRate to 0.4 before mana is taken.
	    /// </summary>
	    public void ProjectileFired()
	    {
		    m_fireTimer = 0f;
		    m_FireTimerReset = 0f;
		    
		    ProjectileStepForward();
		    SubMana(CurrentType);

		    // A flying boomerang loops its sound; SubProjectile fades it when the last one is gone.
		    if (CurrentType == ArrowType.Boomerang)
		    {
			    m_playedSound = CAudioManager.Instance.Play("sfx_ply_shoot_boomerang_loop_00", PlayType.Loop);
		    }
	    }
	    
	    public void ProjectileStepForward()
	    {
		    if(m_CurrentFireRates == null || m_CurrentFireRates.Length <= 0)
		    {
			    return;
		    }

		    m_ProjectileIndex++;

		    // With three rates, index 2 plus one becomes 3, which exceeds 2, so it wraps to 0.
		    if (m_ProjectileIndex > m_CurrentFireRates.Length - 1)
		    {
			    m_ProjectileIndex = 0;
		    }
				
		    FireRate = m_CurrentFireRates[m_ProjectileIndex];
	    }
	    
	    protected void ResetProjectiles()
	    {
		    if (m_CurrentFireRates == null || m_CurrentFireRates.Length <= 0)
		    {
			    return;
		    }

		    m_ProjectileIndex = 0;
		    FireRate = m_CurrentFireRates[0];
		    
		    // Setting the timer to the full delay lets the next IsFireReady pass the cooldown
		    // check at once.
		    m_fireTimer = FireRate;
	    }

	    /// <summary>
	    /// Cycles Standard, Spread, Fire, Boomerang, each step needing CurArrowCount of at least 1,
	    /// 2 and 3, and a locked step falls back to Standard; with CurArrowCount 2 and Fire active,
	    /// Standard follows. The rate sequence is reset afterwards.
	    /// </summary>
	    public ArrowType SwitchArrowType()
	    {
		    switch (CurrentType)
		    {
			    case ArrowType.Standard:
					if (CDralaviaGameDataManager.Instance.CurArrowCount < 1)
						SetDefaultArrow();
					else
					{
					    
						CurrentType = ArrowType.Spread;
						m_CurrentFireRates = FireRatesGreen;
						m_CurrentFireRateReset = FireRateResetGreen;
					}
					break;
				case ArrowType.Spread:
					if (CDralaviaGameDataManager.Instance.CurArrowCount < 2)
						SetDefaultArrow();
					else
					{
						CurrentType = ArrowType.Fire;
						m_CurrentFireRates = FireRatesRed;
						m_CurrentFireRateReset = FireRateResetRed;
					}
					break;
				case ArrowType.Fire:
					if (CDralaviaGameDataManager.Instance.CurArrowCount < 3)
						SetDefaultArrow();
					else
					{
						CurrentType = ArrowType.Boomerang;
						m_CurrentFireRates = FireRatesBlue;
						m_CurrentFireRateReset = FireRateResetBlue;
					}
					break;
				case ArrowType.Boomerang:
					CurrentType = ArrowType.Standard;
					m_CurrentFireRates = FireRates;
					m_CurrentFireRateReset = FireRateReset;
					break;
				default:
					CurrentType = ArrowType.Standard;
					m_CurrentFireRates = FireRates;
					m_CurrentFireRateReset = FireRateReset;
					break;
		    }

		    ResetProjectiles();

		    return CurrentType;
	    }

	    private void SetDefaultArrow()
	    {
		    CurrentType = ArrowType.Standard;
		    m_CurrentFireRates = FireRates;
		    m_CurrentFireRateReset = FireRateReset;
	    }

	    public Projectile GetProjectile()
	    {
		    switch (CurrentType)
		    {
			    case ArrowType.Standard:
					return Projectile;
			    case ArrowType.Spread:
					return ProjectileGreen;
			    case ArrowType.Fire:
					return ProjectileRed;
			    case ArrowType.Boomerang:
					return ProjectileBlue;
			    default:
					return Projectile;
		    }
	    }
	    
	    /// <summary>
	    /// Takes mana through the game manager, not the character, and skips costs of zero or less.
	    /// </summary>
	    protected void SubMana(ArrowType _type)
	    {
			if (m_character != null)
			{
				float mana = GetMana(_type);
				
				if (mana > 0f)
				{
					CDralaviaGameManager.GetInstance().SubMana(mana);				
				}
			}
	    }
	    protected float GetMana(ArrowType _type)
	    {
		    switch (_type)
		    {
			    case ArrowType.Standard:
					return Mana;
			    case ArrowType.Spread:
					return ManaGreen;
			    case ArrowType.Fire:
					return ManaRed;
			    case ArrowType.Boomerang:
					return ManaBlue;
			    default:
					return Mana;
		    }
	    }

	    /// <summary>
	    /// The boomerang calls this from both DestroyProjectile and OnDestroy, so the second call
	    /// finds it already removed and does nothing.
	    /// </summary>
	    public void SubProjectile(CDralaviaProjectileBoomerang _projectile)
	    {
		    if (_projectile != null && ProjectilesBoomerang.Contains(_projectile))
		    {
			    ProjectilesBoomerang.Remove(_projectile);

			    // stop the boomerang sound
			    if (ProjectilesBoomerang.Count <= 0 && m_playedSound != null)
			    {
					string soundName = m_playedSound.gameObject.name;
					
					CAudioManager.Instance.Fade(soundName, 0.1f, FadeType.Out);
				}
		    }
	    }
	    
	    /// <summary>
	    /// Reads each cost as an int from static data and returns it as float; unknown types use
	    /// the standard key.
	    /// </summary>
	    public static float GetManaCosts(ArrowType _type)
	    {
		    switch (_type)
		    {
			    case ArrowType.Standard:
					return CStaticDataManager.Instance.GetInt("ManaArrowBrown");
			    case ArrowType.Spread:
					return CStaticDataManager.Instance.GetInt("ManaArrowGreen");
			    case ArrowType.Fire:
					return CStaticDataManager.Instance.GetInt("ManaArrowRed");
			    case ArrowType.Boomerang:
					return CStaticDataManager.Instance.GetInt("ManaArrowBlue");
			    default:
					return CStaticDataManager.Instance.GetInt("ManaArrowBrown");
		    }
	    }
	    
	    #endregion
	}
}
