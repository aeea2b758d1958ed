/*
 * Extends the engine's character behavior with a mana pool that refills every frame, health
 * mirrored to the GUI, timed action pauses, damage invulnerability with sprite flicker,
 * season-change and potion states, and extra animator parameters. Update runs the base step, then
 * counts down pause timers, refills mana, probes for holes or ladders, and tracks a death that
 * began in the air. Pausing and resuming write the EnabledWalkAttack, EnabledWalkHurt and
 * EnabledInputs flags on the shared LevelManager singleton. Each ActionPause therefore needs a
 * later ActionResume of the same kind, from a timer, a coroutine or an explicit end call, or the
 * flag stays false. Invulnerability is the same flag that makes physics ignore collisions between
 * layer 9 and layers 12 and 13, so damage, potions and IsVulnerable all share it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Audio;

namespace DRALAVIA
{
  public class CDralaviaCharacterBehavior : CharacterBehavior
  {
    public BoxCollider2D DuckCollider;
    public BoxCollider2D JumpCollider;
    /// <summary>
    /// Offset and ray length are passed unchanged to the CGenerals hole and ladder probes in
    /// CheckForHoles.
    /// </summary>
    public Vector3 HoleDetectionOffset = new Vector3(0.0f, 1f, 0.0f);
    public float HoleDetectionRaycastLength = 1f;
    /// <summary>
    /// Mana gained per second, read from static data in Start.
    /// </summary>
    private float m_manaFillingRate;
    /// <summary>
    /// Multiplier on the filling rate while mana is at or below the minimum needed to switch
    /// season, read from static data in Start.
    /// </summary>
    private float m_fillingFactorUnderMinMana;
    public GameObject CenterObject;
    public GameObject SeasonChangeEffect;
    /// <summary>
    /// Cached season-change effect: it is instantiated on the first season change, then only
    /// toggled active and inactive.
    /// </summary>
    private CAutoDestruct m_SeasonChangeEffect;
    /// <summary>
    /// Replaced in Start by the current maximum mana, so this initial value only lasts until Start
    /// runs.
    /// </summary>
    private float m_ManaFox = 150f;
    /// <summary>
    /// Exposed read-only through ManaMax; ManaFox clamps against the game manager's CurMaxMana
    /// rather than this value.
    /// </summary>
    private float m_ManaMax = 300f;
    private bool m_IsUnderWater;
    /// <summary>
    /// Becomes true once the animator parameter hashes below have been computed, so the lookups run
    /// only once.
    /// </summary>
    private bool DRALAVIAGotHashes;
    private int InputVerticalDownHash;
    private int InputVerticalUpHash;
    private int IsDeadHash;
    private int HurtingHash;
    private int SeasonChangeHash;
    private int HoleDetectedHash;
    private int ZiplineHash;
    private int BayonetUpgradeHash;
    private int SpinAttackHash;
    private int StompAttackHash;
    private int RoundSlashAttackHash;
    /// <summary>
    /// Each Has flag gates writing its parameter in UpdateAnimator, so a controller that lacks that
    /// parameter is skipped instead of receiving an unknown one.
    /// </summary>
    private bool HasInputVerticalDownHash;
    private bool HasInputVerticalUpHash;
    private bool HasIsDeadHash;
    private bool HasHurtingHash;
    private bool HasSeasonChangeHash;
    private bool HasHoleDetectedHash;
    private bool HasZiplineHash;
    private bool HasBayonetUpgradeHash;
    private bool HasSpinAttackHash;
    private bool HasStompAttackHash;
    private bool HasRoundSlashAttackHash;
    /// <summary>
    /// While true, Flicker keeps looping past its duration; PotionStart sets it and PotionEnd
    /// clears it.
    /// </summary>
    private bool m_permanentFlicker;
    /// <summary>
    /// Mirrors the last value passed to IgnoreLayerCollision and is read as "invulnerable" by
    /// IsVulnerable and SetSeasonIgnoreLayerCollision.
    /// </summary>
    private bool m_IgnoreLayerCollision;
    /// <summary>
    /// Set while dead and airborne, so the landing sound in CheckAirDie plays once on touchdown.
    /// </summary>
    private bool m_dieAir;
    /// <summary>
    /// Alpha 0 makes the sprite fully transparent on the off phase of a flicker; foxColor is opaque
    /// white and restores the normal look.
    /// </summary>
    private Color flickerColor = new Color32((byte) 255, (byte) 255, (byte) 255, (byte) 0);
    private Color foxColor = new Color32((byte) 255, (byte) 255, (byte) 255, byte.MaxValue);
    /// <summary>
    /// Seconds of invulnerability and flicker granted after a potion ends.
    /// </summary>
    private float PlayerPortionInvulnerableTime = 1f;
    /// <summary>
    /// Countdown timers in seconds, decremented in UpdateActionPause; when one crosses zero the
    /// matching action is resumed.
    /// </summary>
    protected float m_WalkPauseAttack;
    protected float m_WalkPauseHurt;
    protected float m_ActionPauseInputs;
    /// <summary>
    /// Guards UpdateActionPause so EndHurting is scheduled once per hurt; ActionPause(Hurt) resets
    /// it.
    /// </summary>
    protected bool m_WalkPauseHurtAnimationStarted;

    /// <summary>
    /// Current mana; the setter drives the GUI.
    /// </summary>
    public float ManaFox
    {
      get
      {
        return this.m_ManaFox;
      }
      set
      {
        // An unchanged value returns early, so no GUI animation or refresh happens.
        if ((double) this.m_ManaFox == (double) value)
          return;
        // A decrease plays the mana UI animation, checked before clamping, so a drop that clamps
        // to 0 still animates.
        if ((double) this.ManaFox > (double) value && (UnityEngine.Object) CDralaviaGUIManager.GetInstance() != (UnityEngine.Object) null)
          CDralaviaGUIManager.GetInstance().TriggerManaUIAnimation();
        // Clamped to 0..CurMaxMana; for example with a maximum of 300, setting 350 stores 300 and
        // setting -20 stores 0.
        this.m_ManaFox = CUtils.Clamp(value, 0.0f, CDralaviaGameManager.GetInstance().CurMaxMana);
        if ((UnityEngine.Object) CDralaviaGUIManager.GetInstance() != (UnityEngine.Object) null)
          CDralaviaGUIManager.GetInstance().RefreshMana();
      }
    }

    /// <summary>
    /// Returns the fixed field, not the game manager's CurMaxMana.
    /// </summary>
    public float ManaMax
    {
      get
      {
        return this.m_ManaMax;
      }
    }

    /// <summary>
    /// Wraps the base Health; unlike ManaFox there is no clamp, so subtracting damage can leave it
    /// negative.
    /// </summary>
    public int HealthFox
    {
      get
      {
        return this.Health;
      }
      set
      {
        // The base Health is written first, so the GUI refresh below reads the new value.
        this.Health = value;
        if (!((UnityEngine.Object) CDralaviaGUIManager.GetInstance() != (UnityEngine.Object) null))
          return;
        CDralaviaGUIManager.GetInstance().RefreshHealth();
      }
    }

    /// <summary>
    /// The base class's normalized horizontal speed.
    /// </summary>
    public float Speed
    {
      get
      {
        return this._normalizedHorizontalSpeed;
      }
    }

    public bool IsUnderWater
    {
      get
      {
        return this.m_IsUnderWater;
      }
      set
      {
        this.m_IsUnderWater = value;
      }
    }

    /// <summary>
    /// Raw horizontal movement value stored by the base class.
    /// </summary>
    public float GetHorizontalDirection()
    {
      return this._horizontalMove;
    }

    /// <summary>
    /// Sets health from upgrades, refreshes the heart, potion and arrow UI, fills mana and loads
    /// the mana filling rates.
    /// </summary>
    protected override void Start()
    {
      // Clears the layer ignore before base Start, so the character begins vulnerable even if a
      // previous one left layer 9 ignoring layers 12 and 13.
      this.IgnoreLayerCollision(false);
      base.Start();
      if ((UnityEngine.Object) CDralaviaGameManager.GetInstance() != (UnityEngine.Object) null)
      {
        // Maximum health grows by 20 per heart upgrade, e.g. a start maximum of 60 with two
        // upgrades gives 100; health is then set to that maximum.
        this.MaxHealthC = CDralaviaGameManager.GetInstance().StartMaxHealth + 20 * CDralaviaGameDataManager.Instance.HeartUpgrade;
        this.HealthFox = this.MaxHealthC;
      }
      if ((UnityEngine.Object) CDralaviaGUIManager.GetInstance() != (UnityEngine.Object) null)
      {
        CDralaviaGUIManager.GetInstance().ShowHearts();
        if ((UnityEngine.Object) CDralaviaGUIManager.GetInstance().PotionUI != (UnityEngine.Object) null)
          CDralaviaGUIManager.GetInstance().PotionUI.RefreshVis();
        else
          CDralaviaDebug.LogWarning((object) "PotionUI is null!");

        if ((UnityEngine.Object) CDralaviaGUIManager.GetInstance().ArrowUI != (UnityEngine.Object) null)
          CDralaviaGUIManager.GetInstance().ArrowUI.RefreshVis();
        else
          CDralaviaDebug.LogWarning((object) "ArrowUI is null!");
      }
      // Writes the field directly, so filling mana here neither animates nor refreshes the mana
      // UI.
      this.m_ManaFox = CDralaviaGameManager.GetInstance().CurMaxMana;
      this.m_OneWayPlatformJumpDown = false;
      this.m_fillingFactorUnderMinMana = CStaticDataManager.Instance.GetFloat("FillRatioManabarMin");
      this.m_manaFillingRate = CStaticDataManager.Instance.GetFloat("FillRatioManabar");
    }

    /// <summary>
    /// The base update runs first so the state flags the checks below read are current for this
    /// frame.
    /// </summary>
    protected override void Update()
    {
      base.Update();
      this.UpdateActionPause();
      this.UpdateMana();
      this.CheckForHoles();
      this.CheckAirDie();
    }

    /// <summary>
    /// Refills mana toward CurMaxMana at a rate that depends on whether a season switch is
    /// currently affordable.
    /// </summary>
    protected void UpdateMana()
    {
      // Pulls mana down if the maximum dropped below it.
      if ((double) this.ManaFox > (double) CDralaviaGameManager.GetInstance().CurMaxMana)
        this.ManaFox = CDralaviaGameManager.GetInstance().CurMaxMana;
      // Full mana needs no refill, which also avoids a GUI refresh every frame.
      if ((double) this.ManaFox >= (double) CDralaviaGameManager.GetInstance().CurMaxMana)
        return;
      float newMana;
      // At or below the season-switch minimum the rate is scaled; e.g. rate 20/s, factor 0.5,
      // deltaTime 0.02 adds 0.2 per frame instead of 0.4.
      if ((double) this.ManaFox <= (double) CDralaviaSeasonManager.Instance.GetMinManaToSwitchSeason())
        newMana = this.ManaFox + this.m_manaFillingRate * this.m_fillingFactorUnderMinMana * Time.deltaTime;
      else
        newMana = this.ManaFox + this.m_manaFillingRate * Time.deltaTime;
      // Caps the step so a large deltaTime cannot overshoot the maximum.
      if ((double) newMana > (double) CDralaviaGameManager.GetInstance().CurMaxMana)
        newMana = CDralaviaGameManager.GetInstance().CurMaxMana;
      this.ManaFox = newMana;
    }

    /// <summary>
    /// Pushes the extra bools and upgrade levels to the animator after the base parameters.
    /// </summary>
    protected override void UpdateAnimator()
    {
      base.UpdateAnimator();
      // Hashes are built on the first call that finds an animator, so a character whose animator
      // is assigned late still gets them.
      if (!this.DRALAVIAGotHashes && (UnityEngine.Object) this._animator != (UnityEngine.Object) null)
      {
        this.InputVerticalDownHash = Animator.StringToHash("InputVerticalDown");
        this.InputVerticalUpHash = Animator.StringToHash("InputVerticalUp");
        this.IsDeadHash = Animator.StringToHash("IsDead");
        this.HurtingHash = Animator.StringToHash("Hurting");
        this.SeasonChangeHash = Animator.StringToHash("SeasonChange");
        this.HoleDetectedHash = Animator.StringToHash("HoleDetected");
        this.ZiplineHash = Animator.StringToHash("Zipline");
        this.BayonetUpgradeHash = Animator.StringToHash("BayonetUpgrade");
        this.SpinAttackHash = Animator.StringToHash("SpinAttack");
        this.StompAttackHash = Animator.StringToHash("StompAttack");
        this.RoundSlashAttackHash = Animator.StringToHash("RoundSlashAttack");
        this.HasInputVerticalDownHash = this._animator.HasParameterOfType("InputVerticalDown", AnimatorControllerParameterType.Bool);
        this.HasInputVerticalUpHash = this._animator.HasParameterOfType("InputVerticalUp", AnimatorControllerParameterType.Bool);
        this.HasIsDeadHash = this._animator.HasParameterOfType("IsDead", AnimatorControllerParameterType.Bool);
        this.HasSeasonChangeHash = this._animator.HasParameterOfType("SeasonChange", AnimatorControllerParameterType.Bool);
        this.HasHoleDetectedHash = this._animator.HasParameterOfType("HoleDetected", AnimatorControllerParameterType.Bool);
        this.HasZiplineHash = this._animator.HasParameterOfType("Zipline", AnimatorControllerParameterType.Bool);
        this.HasBayonetUpgradeHash = this._animator.HasParameterOfType("BayonetUpgrade", AnimatorControllerParameterType.Int);
        this.HasSpinAttackHash = this._animator.HasParameterOfType("SpinAttack", AnimatorControllerParameterType.Int);
        this.HasStompAttackHash = this._animator.HasParameterOfType("StompAttack", AnimatorControllerParameterType.Int);
        this.HasRoundSlashAttackHash = this._animator.HasParameterOfType("RoundSlashAttack", AnimatorControllerParameterType.Int);
        this.DRALAVIAGotHashes = true;
      }
      // Without an animator nothing is written, even if hashes were built earlier.
      if (!((UnityEngine.Object) this._animator != (UnityEngine.Object) null))
        return;
      if (this.HasInputVerticalDownHash)
        MMAnimator.UpdateAnimatorBool(this._animator, this.InputVerticalDownHash, this.BehaviorState.InputVerticalDown);
      if (this.HasInputVerticalUpHash)
        MMAnimator.UpdateAnimatorBool(this._animator, this.InputVerticalUpHash, this.BehaviorState.InputVerticalUp);
      if (this.HasIsDeadHash)
        MMAnimator.UpdateAnimatorBool(this._animator, this.IsDeadHash, this.BehaviorState.IsDead);
      if (this.HasHurtingHash)
        MMAnimator.UpdateAnimatorBool(this._animator, this.HurtingHash, this.BehaviorState.Hurting);
      if (this.HasSeasonChangeHash)
        MMAnimator.UpdateAnimatorBool(this._animator, this.SeasonChangeHash, this.BehaviorState.SeasonChange);
      if (this.HasHoleDetectedHash)
        MMAnimator.UpdateAnimatorBool(this._animator, this.HoleDetectedHash, this.BehaviorState.HoleDetected);
      if (this.HasZiplineHash)
        MMAnimator.UpdateAnimatorBool(this._animator, this.ZiplineHash, this.BehaviorState.Zipline);
      // The four integer parameters come from saved game data each frame, so upgrade changes show
      // up without extra calls.
      if (this.HasBayonetUpgradeHash)
        MMAnimator.UpdateAnimatorInteger(this._animator, this.BayonetUpgradeHash, CDralaviaGameDataManager.Instance.BayonetUpgrade);
      if (this.HasSpinAttackHash)
        MMAnimator.UpdateAnimatorInteger(this._animator, this.SpinAttackHash, CDralaviaGameDataManager.Instance.SpinAttack);
      if (this.HasStompAttackHash)
        MMAnimator.UpdateAnimatorInteger(this._animator, this.StompAttackHash, CDralaviaGameDataManager.Instance.StompAttack);
      if (!this.HasRoundSlashAttackHash)
        return;
      MMAnimator.UpdateAnimatorInteger(this._animator, this.RoundSlashAttackHash, CDralaviaGameDataManager.Instance.RoundSlashAttack);
    }

    /// <summary>
    /// Applies damage unless invulnerable, grants a timed invulnerability window, and either kills
    /// the player or starts the hurt pause and animation.
    /// </summary>
    public override void TakeDamage(int damage, GameObject instigator, DamageType _damageType)
    {
      // Damage is dropped completely while layer collision is ignored, which also covers the
      // potion state.
      if (!this.IsVulnerable())
        return;
      // Being hit ends a zipline ride or ladder climb before anything else.
      if (this.BehaviorState.Zipline)
        this.GetComponentInChildren<CDralaviaCharacterZipline>().ZiplineEnd();
      if (this.BehaviorState.LadderClimbing)
        this.LadderClimbingOff();
      float flickerDuration = CStaticDataManager.Instance.GetFloat("PlayerDamageFlicker");
      float stopMovementDuration = CStaticDataManager.Instance.GetFloat("PlayerDamageStopMovement");
      this.HitSound(instigator);
      // The level's hurt flag is set even when the character is already dead.
      if ((bool) (UnityEngine.Object) Singleton<LevelManager>.Instance && !Singleton<LevelManager>.Instance.GetHurt)
        Singleton<LevelManager>.Instance.GetHurt = true;
      // Already dead: no sound, effect or further health change.
      if (this.HealthFox <= 0)
        return;
      CAudioManager.Instance.PlayAndFadeIn("sfx_ply_damage_00", PlayType.Sfx, 0.0f);
      if ((UnityEngine.Object) this.HurtEffect != (UnityEngine.Object) null)
        UnityEngine.Object.Instantiate<ParticleSystem>(this.HurtEffect, this.transform.position, this.transform.rotation);
      // Invulnerable for the flicker duration; the coroutine restores collisions after that delay.
      this.IgnoreLayerCollision(true);
      this.StartCoroutine(this.ResetLayerCollision(flickerDuration));
      // Flicker only if the hit will not be lethal; e.g. health 30 and damage 30 skips it.
      if (this.HealthFox > damage && (UnityEngine.Object) this.GetComponent<Renderer>() != (UnityEngine.Object) null)
        this.StartCoroutine(this.Flicker(this.GetComponent<Renderer>(), this.flickerColor, this.foxColor, 0.05f, flickerDuration));
      int previousHealth = this.HealthFox;
      // Goes through HealthFox so the hearts UI refreshes.
      this.HealthFox -= damage;
      // Death is routed through LevelManager rather than calling Kill directly.
      if (this.HealthFox <= 0)
        Singleton<LevelManager>.Instance.KillPlayer();
      CDralaviaDebug.LogWarning((object) string.Format("DEV TakeDamage: Damage '{0}', Health '{1}' CurrentHealth '{2}'", (object) damage, (object) previousHealth, (object) this.HealthFox));
      // Surviving hits set Hurting and pause walking; there is no timer here, so UpdateActionPause
      // ends the pause once the hurt or drown animation is playing.
      if (this.HealthFox > 0 && (UnityEngine.Object) this._animator != (UnityEngine.Object) null)
      {
        this.BehaviorState.Hurting = true;
        // Uses the overload without a duration, so m_WalkPauseHurt stays 0.
        this.ActionPause(CDralaviaCharacterBehavior.ActionType.Hurt);
        if (_damageType == DamageType.Normal)
          this._animator.SetTrigger(CDralaviaAnimationStrings.HurtHash);
        else
          this._animator.SetTrigger(CDralaviaAnimationStrings.HurtWaterHash);
      }
      // Health is expected to stay a multiple of 10; e.g. 100 minus 15 leaves 85 and logs an
      // error.
      if (this.HealthFox % 10 == 0)
        return;
      CDralaviaDebug.LogError((object) string.Format("something went wrong, HEALTH = '{0}', DAMAGE = '{1}',  FROM = '{2}'", (object) this.Health, (object) damage, (object) instigator));
    }

    /// <summary>
    /// Clears Hurting and re-enables walking after the delay computed in UpdateActionPause.
    /// </summary>
    protected virtual IEnumerator EndHurting(float delay)
    {
      yield return (object) new WaitForSeconds(delay);
      this.BehaviorState.Hurting = false;
      this.ActionResume(CDralaviaCharacterBehavior.ActionType.Hurt);
    }

    private void SetFlickerPermanent()
    {
      this.m_permanentFlicker = true;
    }

    private void ResetFlickerPermanent()
    {
      this.m_permanentFlicker = false;
    }

    /// <summary>
    /// Alternates the material color between originalColor and flickerColor every flickerSpeed
    /// seconds until flickerDuration has passed and no permanent flicker is set, then restores
    /// originalColor.
    /// </summary>
    public IEnumerator Flicker(Renderer renderer, Color flickerColor, Color originalColor, float flickerSpeed, float flickerDuration)
    {
      // Exits at once if there is no renderer, no _Color property, or nothing visible to
      // alternate.
      if ((UnityEngine.Object) renderer == (UnityEngine.Object) null || !renderer.material.HasProperty("_Color") || originalColor == flickerColor)
        yield break;
      float flickerStop = Time.time + flickerDuration;
      // One pass takes 2 × flickerSpeed; with 0.05 and a duration of 1 s that is about 10 blinks,
      // and the permanent flag extends it indefinitely.
      while ((double) Time.time < (double) flickerStop || this.m_permanentFlicker)
      {
        renderer.material.color = originalColor;
        yield return (object) new WaitForSeconds(flickerSpeed);
        renderer.material.color = flickerColor;
        yield return (object) new WaitForSeconds(flickerSpeed);
      }
      // Ends on the original color so the sprite never stays transparent.
      renderer.material.color = originalColor;
    }

    /// <summary>
    /// Applies the current invulnerability to whichever of layers 28 and 29 belongs to the current
    /// season, and ignores the other layer entirely.
    /// </summary>
    public void SetSeasonIgnoreLayerCollision()
    {
      // SeasonA: layer 28 follows the invulnerability flag and layer 29 is always ignored;
      // otherwise the roles swap.
      if (CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Instance.SeasonA))
      {
        Physics2D.IgnoreLayerCollision(9, 28, this.m_IgnoreLayerCollision);
        Physics2D.IgnoreLayerCollision(9, 29, true);
      }
      else
      {
        Physics2D.IgnoreLayerCollision(9, 28, true);
        Physics2D.IgnoreLayerCollision(9, 29, this.m_IgnoreLayerCollision);
      }
    }

    /// <summary>
    /// Records the invulnerability flag and sets collision ignoring between layer 9 and layers 12
    /// and 13.
    /// </summary>
    protected void IgnoreLayerCollision(bool _active)
    {
      this.m_IgnoreLayerCollision = _active;
      // Physics2D layer settings are global, so this affects every object on these layers, not
      // just this character.
      Physics2D.IgnoreLayerCollision(9, 12, _active);
      Physics2D.IgnoreLayerCollision(9, 13, _active);
    }

    /// <summary>
    /// Vulnerable exactly when collisions with layers 12 and 13 are not being ignored.
    /// </summary>
    public bool IsVulnerable()
    {
      return !this.m_IgnoreLayerCollision;
    }

    /// <summary>
    /// Ends invulnerability after the delay; each call starts its own coroutine and none are
    /// cancelled.
    /// </summary>
    protected override IEnumerator ResetLayerCollision(float delay)
    {
      yield return (object) new WaitForSeconds(delay);
      this.IgnoreLayerCollision(false);
    }

    /// <summary>
    /// Plays death audio and animation, zeroes health and resets movement and physics parameters.
    /// </summary>
    public override void Kill()
    {
      CAudioManager.Instance.PlayAndFadeIn("sfx_ply_death_00", PlayType.Sfx, 0.0f);
      this.BehaviorState.IsDead = true;
      // Only a ground death schedules the knee sound 1.45 s later; an airborne death is handled by
      // CheckAirDie on landing.
      if (this._controller.State.IsGrounded)
        this.Invoke("DieGround", 1.45f);
      CDralaviaAudioMixer.Instance.SwitchSnapshot("death", 0.0f);
      this._animator.SetTrigger(CDralaviaAnimationStrings.DieHash);
      // Zeroing through HealthFox keeps the hearts UI in step.
      this.HealthFox = 0;
      // The controller's parameters are reset before the behavior's own.
      this._controller.ResetParameters();
      this.ResetParameters();
      this.IsUnderWater = false;
    }

    private void DieGround()
    {
      CAudioManager.Instance.PlayAndFadeIn("sfx_ply_death_knees_00", PlayType.Sfx, 0.0f);
    }

    /// <summary>
    /// Plays the ground-impact sound once, on the first grounded frame after dying in the air.
    /// </summary>
    private void CheckAirDie()
    {
      if (this.BehaviorState.IsDead && !this._controller.State.IsGrounded)
        this.m_dieAir = true;
      else if (this.BehaviorState.IsDead && this._controller.State.IsGrounded && this.m_dieAir)
      {
        CAudioManager.Instance.PlayAndFadeIn("sfx_ply_death_ground_00", PlayType.Sfx, 0.0f);
        this.m_dieAir = false;
      }
    }

    /// <summary>
    /// Restores the in-game audio snapshot, then respawns and refreshes the UI unless a boss fight
    /// is running.
    /// </summary>
    public override void RespawnAt(Transform spawnPoint)
    {
      CDralaviaAudioMixer.Instance.SwitchSnapshot("ingame", 0.0f);
      // During a boss fight only the audio snapshot is changed and the respawn is skipped.
      if (this.BehaviorState.InBossFight)
        return;
      base.RespawnAt(spawnPoint);
      if ((UnityEngine.Object) CDralaviaGUIManager.GetInstance() != (UnityEngine.Object) null)
      {
        CDralaviaGUIManager.GetInstance().RefreshHealth();
        CDralaviaGUIManager.GetInstance().ResetMana();
        CDralaviaGUIManager.GetInstance().RefreshMana();
        CDralaviaGUIManager.GetInstance().ShowHearts();
      }
      // Continues only if a season manager exists and season B is current; it then resets the
      // tilemaps and calls SwitchSeason.
      if (!((UnityEngine.Object) CDralaviaSeasonManager.Instance != (UnityEngine.Object) null) || !CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Instance.SeasonB))
        return;
      CDralaviaSeasonManager.Instance.ResetTilemaps();
      CDralaviaSeasonManager.Instance.SwitchSeason();
    }

    /// <summary>
    /// Returns (1, 0) when the x scale is positive and (-1, 0) otherwise, including a zero scale.
    /// </summary>
    public Vector2 GetDirection()
    {
      Vector2 zero = Vector2.zero;
      if ((double) this.transform.localScale.x > 0.0)
        zero.x = 1f;
      else
        zero.x = -1f;
      return zero;
    }

    /// <summary>
    /// Requires CenterObject to be assigned.
    /// </summary>
    public Vector3 GetCenterWorldSpace()
    {
      return this.CenterObject.transform.position;
    }

    /// <summary>
    /// Stores a pause timer for the given type, then applies the pause itself.
    /// </summary>
    public void ActionPause(CDralaviaCharacterBehavior.ActionType _type, float _duration)
    {
      if (_type == CDralaviaCharacterBehavior.ActionType.Attack)
        this.m_WalkPauseAttack = _duration;
      else if (_type == CDralaviaCharacterBehavior.ActionType.Hurt)
        this.m_WalkPauseHurt = _duration;
      else if (_type == CDralaviaCharacterBehavior.ActionType.SeasonChange || _type == CDralaviaCharacterBehavior.ActionType.Potion)
        this.m_ActionPauseInputs = _duration;
      // Example: Attack with 0.3 disables walking now, and UpdateActionPause re-enables it after
      // about 0.3 s of frames.
      this.ActionPause(_type);
    }

    /// <summary>
    /// Runs each frame to count down the three pause timers and resume the matching action when one
    /// expires.
    /// </summary>
    protected void UpdateActionPause()
    {
      if ((double) this.m_WalkPauseAttack > 0.0)
      {
        this.m_WalkPauseAttack -= Time.deltaTime;
        if ((double) this.m_WalkPauseAttack <= 0.0)
          this.ActionResume(CDralaviaCharacterBehavior.ActionType.Attack);
      }
      // With no hurt timer running, the fallback below waits until the hurt or drown animation is
      // actually playing, then schedules EndHurting.
      if ((double) this.m_WalkPauseHurt > 0.0)
      {
        this.m_WalkPauseHurt -= Time.deltaTime;
        if ((double) this.m_WalkPauseHurt <= 0.0)
          this.ActionResume(CDralaviaCharacterBehavior.ActionType.Hurt);
      }
      else if (!Singleton<LevelManager>.Instance.EnabledWalkHurt && !this.m_WalkPauseHurtAnimationStarted && (this._animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_hurt") || this._animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_drown")))
      {
        // Set first so the following frames do not schedule EndHurting again.
        this.m_WalkPauseHurtAnimationStarted = true;
        if (this._animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_drown"))
          CAudioManager.Instance.PlayAndFadeIn("sfx_ply_drown_00", PlayType.Sfx, 0.0f);
        float delay = this._animator.GetCurrentAnimatorStateInfo(0).length;
        // The hurt clip's length is tripled, e.g. a 0.4 s clip keeps walking disabled for 1.2 s;
        // the drown clip uses its own length.
        if (this._animator.GetCurrentAnimatorStateInfo(0).IsName("Fox_hurt"))
          delay *= 3f;
        this.StartCoroutine(this.EndHurting(delay));
      }
      // SeasonChange and Potion share this timer; resuming SeasonChange sets the same
      // EnabledInputs flag that resuming Potion would.
      if ((double) this.m_ActionPauseInputs <= 0.0)
        return;
      this.m_ActionPauseInputs -= Time.deltaTime;
      if ((double) this.m_ActionPauseInputs > 0.0)
        return;
      this.ActionResume(CDralaviaCharacterBehavior.ActionType.SeasonChange);
    }

    /// <summary>
    /// Applies a pause without a timer: movement stops and the matching LevelManager flag is
    /// cleared.
    /// </summary>
    public void ActionPause(CDralaviaCharacterBehavior.ActionType _type)
    {
      // Every type stops horizontal movement.
      this.SetHorizontalMove(0.0f);
      if (_type == CDralaviaCharacterBehavior.ActionType.Attack)
        Singleton<LevelManager>.Instance.EnabledWalkAttack = false;
      else if (_type == CDralaviaCharacterBehavior.ActionType.Hurt)
      {
        // A hurt also stops vertical movement and re-arms the hurt-animation check in
        // UpdateActionPause.
        this.SetVerticalMove(0.0f);
        this.m_WalkPauseHurtAnimationStarted = false;
        Singleton<LevelManager>.Instance.EnabledWalkHurt = false;
      }
      else
      {
        // Attack and Hurt were handled above; only SeasonChange and Potion disable all inputs
        // here.
        if (_type != CDralaviaCharacterBehavior.ActionType.SeasonChange && _type != CDralaviaCharacterBehavior.ActionType.Potion)
          return;
        Singleton<LevelManager>.Instance.EnabledInputs = false;
      }
    }

    /// <summary>
    /// Resumes the given action after a fixed wait, independently of any pause timers.
    /// </summary>
    public IEnumerator ActionResumeDelayed(CDralaviaCharacterBehavior.ActionType _type, float _waitDuration)
    {
      yield return (object) new WaitForSeconds(_waitDuration);
      this.ActionResume(_type);
    }

    /// <summary>
    /// Only sets the LevelManager flag back to true; running timers are left as they are.
    /// </summary>
    public void ActionResume(CDralaviaCharacterBehavior.ActionType _type)
    {
      if (_type == CDralaviaCharacterBehavior.ActionType.Attack)
        Singleton<LevelManager>.Instance.EnabledWalkAttack = true;
      else if (_type == CDralaviaCharacterBehavior.ActionType.Hurt)
        Singleton<LevelManager>.Instance.EnabledWalkHurt = true;
      else if (_type == CDralaviaCharacterBehavior.ActionType.SeasonChange)
        Singleton<LevelManager>.Instance.EnabledInputs = true;
      else if (_type == CDralaviaCharacterBehavior.ActionType.Potion)
        Singleton<LevelManager>.Instance.EnabledInputs = true;
    }

    /// <summary>
    /// Flips the sprite to face the given direction; zero counts as facing right.
    /// </summary>
    public void CheckFacing(float _horizontalDirection)
    {
      if ((double) _horizontalDirection >= 0.0)
      {
        if (this._isFacingRight)
          return;
        this.Flip();
      }
      else if ((double) _horizontalDirection < 0.0 && this._isFacingRight)
        this.Flip();
    }

    public void FlipFacing()
    {
      this.Flip();
    }

    /// <summary>
    /// Starts the season-change pose, audio, flash and effect, and locks inputs for 1.5 s.
    /// </summary>
    public void SeasonChangeStart(CDralaviaSeasonManager.Season _season)
    {
      // Ignored while a season change is already active.
      if (this.BehaviorState.SeasonChange)
        return;
      // In a boss fight the audio snapshot is left alone.
      if (!this.BehaviorState.InBossFight)
      {
        AudioMixerSnapshot snapshotByName = CDralaviaAudioMixer.Instance.GetSnapshotByName("season_active");
        if ((UnityEngine.Object) snapshotByName != (UnityEngine.Object) null && !CDralaviaAudioMixer.Instance.m_isPattyLounch)
          snapshotByName.TransitionTo(1f);
      }
      CAudioManager.Instance.PlayAndFadeIn("sfx_season_switch_00", PlayType.Sfx, 0.0f);
      CDralaviaGUIManager.GetInstance().ShowWhiteFlash(2);
      this.ActionPause(CDralaviaCharacterBehavior.ActionType.SeasonChange);
      // Inputs come back after 1.5 s whether or not SeasonChangeEnd has run.
      this.StartCoroutine(this.ActionResumeDelayed(CDralaviaCharacterBehavior.ActionType.SeasonChange, 1.5f));
      this.BehaviorState.SeasonChange = true;
      this._animator.SetTrigger(CDralaviaAnimationStrings.SeasonChangeStartHash);
      // The effect is created once as a child at the character's origin, then reactivated on later
      // changes.
      if ((UnityEngine.Object) this.m_SeasonChangeEffect == (UnityEngine.Object) null)
      {
        GameObject gameObject = UnityEngine.Object.Instantiate<GameObject>(this.SeasonChangeEffect, this.transform);
        gameObject.transform.localPosition = Vector3.zero;
        this.m_SeasonChangeEffect = gameObject.GetComponent<CAutoDestruct>();
      }
      else
        this.m_SeasonChangeEffect.gameObject.SetActive(true);
    }

    /// <summary>
    /// Restores the in-game audio snapshot, clears the state and hides the effect for reuse.
    /// </summary>
    public void SeasonChangeEnd(CDralaviaSeasonManager.Season _season)
    {
      if (!this.BehaviorState.SeasonChange)
        return;
      if (!this.BehaviorState.InBossFight)
      {
        AudioMixerSnapshot snapshotByName = CDralaviaAudioMixer.Instance.GetSnapshotByName("ingame");
        if ((UnityEngine.Object) snapshotByName != (UnityEngine.Object) null && !CDralaviaAudioMixer.Instance.m_isPattyLounch)
          snapshotByName.TransitionTo(0.5f);
      }
      CAudioManager.Instance.PlayAndFadeIn("sfx_season_switch_back_00", PlayType.Sfx, 0.0f);
      this.BehaviorState.SeasonChange = false;
      // No effect exists if SeasonChangeStart never created one.
      if (!((UnityEngine.Object) this.m_SeasonChangeEffect != (UnityEngine.Object) null))
        return;
      this.m_SeasonChangeEffect.gameObject.SetActive(false);
    }

    /// <summary>
    /// Enters the potion state: inputs locked, invulnerable, and flickering until PotionEnd.
    /// </summary>
    public void PotionStart()
    {
      if (this.BehaviorState.Potion)
        return;
      CDralaviaGUIManager.GetInstance().ShowWhiteFlash(1, 0.0f, 0.04f);
      this.ActionPause(CDralaviaCharacterBehavior.ActionType.Potion);
      // Invulnerable for the whole potion, with no timer to end it.
      this.IgnoreLayerCollision(true);
      this.BehaviorState.Potion = true;
      this._animator.SetTrigger(CDralaviaAnimationStrings.PotionStartHash);
      if (!((UnityEngine.Object) this.GetComponent<Renderer>() != (UnityEngine.Object) null))
        return;
      // Duration 0 makes the loop run only because of the permanent flag.
      this.SetFlickerPermanent();
      this.StartCoroutine(this.Flicker(this.GetComponent<Renderer>(), this.flickerColor, this.foxColor, 0.05f, 0.0f));
    }

    /// <summary>
    /// Leaves the potion state, then grants a short timed invulnerability with flicker.
    /// </summary>
    public void PotionEnd()
    {
      // The permanent flicker exits at its next loop check and restores the color before the new
      // flicker starts.
      this.ResetFlickerPermanent();
      this.ActionResume(CDralaviaCharacterBehavior.ActionType.Potion);
      this.BehaviorState.Potion = false;
      // Stays invulnerable, then the coroutine clears it after PlayerPortionInvulnerableTime
      // seconds.
      this.IgnoreLayerCollision(true);
      this.StartCoroutine(this.ResetLayerCollision(this.PlayerPortionInvulnerableTime));
      if (!((UnityEngine.Object) this.GetComponent<Renderer>() != (UnityEngine.Object) null))
        return;
      this.StartCoroutine(this.Flicker(this.GetComponent<Renderer>(), this.flickerColor, this.foxColor, 0.05f, this.PlayerPortionInvulnerableTime));
    }

    /// <summary>
    /// Writes HoleDetected each frame so the animator can react.
    /// </summary>
    protected virtual void CheckForHoles()
    {
      if (!this.BehaviorState.LadderClimbing)
      {
        // Off a ladder: probes ahead in the facing direction, using the collider width.
        this.BehaviorState.HoleDetected = CGenerals.CheckForHoles((Vector2) this.transform.position, this.GetDirection().x, this.GetComponent<BoxCollider2D>().bounds.size.x, (Vector2) this.HoleDetectionOffset, this.HoleDetectionRaycastLength, this.transform.localScale);
      }
      else
      {
        // On a ladder: probes straight down instead.
        this.BehaviorState.HoleDetected = CGenerals.CheckForLadder((Vector2) this.transform.position, (Vector2) this.HoleDetectionOffset, this.HoleDetectionRaycastLength, this.transform.localScale, Vector2.down);
      }
    }

    /// <summary>
    /// Relies on the controller being a CDralaviaCorgiController; the cast result is used without a
    /// check.
    /// </summary>
    protected override void SetDuckCollider()
    {
      (this._controller as CDralaviaCorgiController).ResizeCollider(this.DuckCollider);
    }

    protected override void SetJumpCollider()
    {
      (this._controller as CDralaviaCorgiController).ResizeCollider(this.JumpCollider);
    }

    /// <summary>
    /// Zeroes movement and the animator's Speed so the run animation stops at once.
    /// </summary>
    public void StopRunning()
    {
      this.SetHorizontalMove(0.0f);
      this.SetVerticalMove(0.0f);
      MMAnimator.UpdateAnimatorFloat(this._animator, "Speed", 0.0f);
    }

    /// <summary>
    /// Launches upward with the speed needed to rise 0.5 units: v = sqrt(2·0.5·|g|), e.g. gravity
    /// -30 gives about 5.48.
    /// </summary>
    public void PattyLounchJump()
    {
      this.BehaviorState.JustStartedJumping = true;
      this.FXPlayJumpSound();
      float num = 0.5f;
      // JustStartedJumping is set and cleared within this call, so it is only true while the jump
      // sound plays.
      this._controller.SetVerticalForce(Mathf.Sqrt(2f * num * Mathf.Abs(this._controller.Parameters.Gravity)));
      this.BehaviorState.JustStartedJumping = false;
    }

    /// <summary>
    /// Sets the controller's vertical force to zero.
    /// </summary>
    public void StopGravity()
    {
      this._controller.SetVerticalForce(0.0f);
    }

    public void SetAnimatorTriggerEvent(int _eventNameHash)
    {
      this._animator.SetTrigger(_eventNameHash);
    }

    public bool IsAnimationActive(string _animationname)
    {
      return this._animator.GetCurrentAnimatorStateInfo(0).IsName(_animationname);
    }

    /// <summary>
    /// Drops both the behavior and the controller physics overrides so defaults apply again.
    /// </summary>
    public void ResetOverridePhysicsParameters()
    {
      this._overrideBehaviorParameters = (CharacterBehaviorParameters) null;
      (this._controller as CDralaviaCorgiController).ResetOverridePhysicsParameters();
    }

    private void HitSound(GameObject _instigautor)
    {
    }

    /// <summary>
    /// The assigned clip only gates playback; the sound actually played is the "FoxJump" entry from
    /// static data on the voice channel.
    /// </summary>
    protected override void FXPlayJumpSound()
    {
      if (!((UnityEngine.Object) this.PlayerJumpSfx != (UnityEngine.Object) null))
        return;
      // Same pattern as the jump sound, using the "FoxHit" entry.
      CAudioManager.Instance.Play(CStaticDataManager.Instance.GetString("FoxJump"), PlayType.Voice);
    }

    protected override void FXPlayHitSound()
    {
      if (!((UnityEngine.Object) this.PlayerHitSfx != (UnityEngine.Object) null))
        return;
      CAudioManager.Instance.Play(CStaticDataManager.Instance.GetString("FoxHit"), PlayType.Voice);
    }

    /// <summary>
    /// SeasonChange and Potion both pause all inputs and share one countdown timer.
    /// </summary>
    public enum ActionType
    {
      Attack,
      Hurt,
      SeasonChange,
      Potion,
    }
  }
}
