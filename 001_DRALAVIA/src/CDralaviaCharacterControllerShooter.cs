/*
 * Moves a character that is parented to the scene camera, keeping its place as a local offset
 * (m_curXoffset, m_curYoffset, z 10) rather than a world position. HorizontalMovement and
 * VerticalMovement, invoked by the base behaviour, step these offsets by a fixed amount per call
 * when input passes a ±0.1 dead zone, and clamp them to m_levelBounds. Update then writes the
 * offsets to localPosition. Any trigger not on the ignore list kills the player, which stops the
 * camera and freezes the offsets until RespawnAt resets the camera, offsets and visuals. SetWind
 * and StopPlayInputs let other code push the character vertically or block its input.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;
using DRALAVIA;
using System;

public class CDralaviaCharacterControllerShooter : CDralaviaCharacterBehavior {

	[Serializable]
    public class CLevelBounds
    {
        /// <summary>
        /// Offset limits relative to the camera: the x components bound m_curXoffset and the y
        /// components bound m_curYoffset. Both default to zero, which pins the character at the
        /// camera origin until they are set.
        /// </summary>
        public Vector2              m_minSize = Vector2.zero;
        public Vector2              m_maxSize = Vector2.zero;
    }

    public CDralaviaCameraMover              m_regularCam            = null;

    [Space(10f)]
    public CLevelBounds                 m_levelBounds           = new CLevelBounds();
    /// <summary>
    /// Offset change per movement call, the same for any stick magnitude past the dead zone and not
    /// scaled by frame time.
    /// </summary>
    public float                        m_foxMoveSpeed          = 0.075f;
    /// <summary>
    /// Current local offset from the camera, written to localPosition on every Update while the
    /// player is alive.
    /// </summary>
    public float                        m_curXoffset            = 0.0f;
    public float                        m_curYoffset            = 0.0f;
    public bool							m_isLevelEnd			= false;

    public class CAnimationStates
    {
        public int              Speed                   = Animator.StringToHash("Speed");
        public int              vSpeed                  = Animator.StringToHash("vSpeed");
        public int              IsDead                  = Animator.StringToHash("IsDead");
        public int              Die                     = Animator.StringToHash("Die");
        public int              SeasonChangeStart       = Animator.StringToHash("SeasonChangeStart");
        public int              SeasonChange            = Animator.StringToHash("SeasonChange");
        public int				Firing					= Animator.StringToHash("Firing");
        public int				FiringStop				= Animator.StringToHash("FiringStop");
    }

    /// <summary>
    /// Animator parameter hashes are computed once per instance, so UpdateAnimator needs no string
    /// lookups.
    /// </summary>
    private CAnimationStates        AnimationStates         = new CAnimationStates();

    /// <summary>
    /// Added to m_curYoffset on every VerticalMovement call, whether or not there is input.
    /// </summary>
    private float                   m_windFactor            = 0.0f;
    private BoxCollider2D           m_boxCol                = null;
    private bool                    m_stopMovement          = false;
    private bool                    m_playerDie             = false;

    /// <summary>
    /// On Start(), the character is attached to the camera and the input is switched to the shooter mode
    /// </summary>
    protected override void Start()
    {
        base.Start();

        if (!m_regularCam)
        {
            // Falls back to the main camera's mover when none is assigned in the inspector.
            m_regularCam = Camera.main.GetComponent<CDralaviaCameraMover>();
        }

        if (m_regularCam)
        {
            // Parenting makes the character follow the camera, so all later movement is just a
            // change of its local offset.
            gameObject.transform.parent = m_regularCam.transform;
            Vector3 offset = new Vector3(m_curXoffset, m_curYoffset, 10.0f);
            gameObject.transform.localPosition = offset;
        }

        // DRALAVIA >>>
        if (!InputManager.Instance)
        {
            // The input manager may not exist yet on the first frame, so the shooter flag is set
            // after a half-second delay instead.
            StartCoroutine(SetIsShooterLvl());
        }
        else
        {
            InputManager.Instance.m_playerActions.m_isShooter = true;
        }
        // DRALAVIA <<<

        m_boxCol = GetComponent<BoxCollider2D>();
        if (m_boxCol != null)
        {
            // The box collider is kept disabled here and again after each respawn.
            m_boxCol.enabled = false;
        }
    }

    // DRALAVIA !!! >>>
    private IEnumerator SetIsShooterLvl()
    {
        yield return new WaitForSeconds(0.5f);

        InputManager.Instance.m_playerActions.m_isShooter = true;        
    }
    // DRALAVIA !!! <<<


    /// <summary>
    /// Moves the horizontal offset to the camera within the level bounds.
    /// </summary>
    protected override void HorizontalMovement()
    {
        if (!BehaviorState.CanMoveFreely)
        {
            return;
        }

        if (!m_stopMovement)
        {
            if (_horizontalMove < -0.1f || _horizontalMove > 0.1f)
            {
                if (m_regularCam && !m_playerDie)
                {
                    // Example: with _horizontalMove at 0.5 the offset grows by 0.075; at 0.05 it
                    // stays unchanged.
                    m_curXoffset += _horizontalMove < -0.1f ? -m_foxMoveSpeed : +m_foxMoveSpeed;
                }
            }
        }

        // Clamping runs even while input is blocked, so a change of bounds still pulls the
        // character back inside.
        m_curXoffset = Mathf.Clamp(m_curXoffset, m_levelBounds.m_minSize.x, m_levelBounds.m_maxSize.x);

        // DRALAVIA >>>
        if (m_isLevelEnd && CDralaviaAlternativPattyLaunch.Instance)
        {
            // This is added after the clamp, so at level end the offset can sit up to one move-out
            // step past m_maxSize.x until the next call clamps it again.
            m_curXoffset += (CDralaviaAlternativPattyLaunch.Instance.m_moveOutSpeed * Time.deltaTime);
        }
        // DRALAVIA <<<
    }

    /// <summary>
    /// Handle the vertical movement of the character
    /// </summary>
    protected override void VerticalMovement()
    {
        if (!BehaviorState.CanMoveFreely)
        {
            return;
        }

        if (m_stopMovement)
        {
            return;
        }

        if (_verticalMove < -0.1f || _verticalMove > 0.1f)
        {
            if (m_regularCam && !m_playerDie)
            {
                m_curYoffset += _verticalMove < -0.1f ? -m_foxMoveSpeed : +m_foxMoveSpeed;
            }
        }

        // Wind is applied before the clamp, so it cannot push the character past the vertical
        // bounds.
        m_curYoffset += m_windFactor;

        m_curYoffset = Mathf.Clamp(m_curYoffset, m_levelBounds.m_minSize.y, m_levelBounds.m_maxSize.y);

        // Always set the gravity to false
        _controller.GravityActive(false);
    }

    /// <summary>
    /// Treats any trigger contact as lethal except projectiles, coins, wind shooters, magic seeds
    /// (also on a parent), mana sources and pickups, the patty launch object and shooter
    /// checkpoints (on the object or a parent).
    /// </summary>
    public override void OnTriggerEnter2D(Collider2D _col)
    {
        if (m_playerDie)
        {
            return;
        }

        // Ignore Projectils
        if (_col.GetComponent<Projectile>())
        {
            return;
        }

        if (_col.GetComponent<CDralaviaCoin>())
        {
            return;
        }

        if (_col.GetComponent<CDralaviaWindShooter>())
        {
            return;
        }

        if (_col.GetComponent<CDralaviaMagicseed>() || _col.GetComponent<CDralaviaManasource>() || _col.GetComponent<CDralaviaPickupMana>() || _col.GetComponent<CDralaviaAlternativPattyLaunch>())
        {
            return;
        }

        if (_col.transform.parent != null && _col.GetComponentInParent<CDralaviaMagicseed>())
        {
            return;
        }

        if (_col.GetComponentInParent<CDralaviaCheckPointShooter>())
        {
            return;
        }

        // Zeroing the forces and passing the full Health as damage makes every other contact an
        // instant kill.
        _controller.SetHorizontalForce(0.0f);
        _controller.SetVerticalForce(0.0f);
        TakeDamage(Health, _col.gameObject, DamageType.Normal);
        m_playerDie = true;
        // Stopping the camera also halts the character, since it is the camera's child.
        m_regularCam.m_stopMove = true;
    }

    /// <summary>
    /// At the start of each cycle, we send our various movement states to the animator so it can trigger the proper animations
    /// </summary>
    protected override void UpdateAnimator()
    {
        if (_animator != null)
        {                        
            // Speed uses the absolute normalized speed, so moving left and moving right play the
            // same animation.
            _animator.SetFloat(AnimationStates.Speed, Mathf.Abs(_normalizedHorizontalSpeed));
            _animator.SetFloat(AnimationStates.vSpeed, _controller.Speed.y);
            _animator.SetBool(AnimationStates.FiringStop, BehaviorState.FiringStop);
            _animator.SetBool(AnimationStates.Firing, BehaviorState.Firing);
        }
    }

    protected override void Update()
    {
        base.Update();

        if (m_playerDie)
        {
            // After death the offsets are no longer written, so the character stays where it died
            // until respawn.
            return;
        }

        // DRALAVIA >>>
        if (DRALAVIA.CDralaviaGameManager.GetInstance().Paused == true)
        {
            // While paused, movement input is cleared so the offsets don't drift; the position is
            // still rewritten.
            _horizontalMove = 0.0f;
            _verticalMove = 0.0f;
        }
        // DRALAVIA <<<

        gameObject.transform.localPosition = new Vector3(m_curXoffset, m_curYoffset, 10.0f);
    }

    public override void RespawnAt(Transform spawnPoint)
    {
        if (m_regularCam)
        {
            // Example: a spawn point at (20, 3) resets the camera to x 24 at its minimal y.
            Vector3 pos = spawnPoint.position + new Vector3(4, 0, 0);
            pos.y = m_regularCam.CameraMinimalYPos;
            m_regularCam.ResetTo(pos);
        }
        else
        {
            m_regularCam = FindObjectOfType<CDralaviaCameraMover>();
            if (m_regularCam)
            {
                Vector3 pos = spawnPoint.position + new Vector3(4, 0, 0);
                pos.y = m_regularCam.CameraMinimalYPos;
                m_regularCam.ResetTo(pos);
            }
        }

        base.RespawnAt(spawnPoint);

        if (CDralaviaAlternativPattyLaunch.Instance)
        {
            CDralaviaAlternativPattyLaunch.Instance.ResetLaunch();
        }

        if (m_playerDie)
        {
            m_playerDie = false;
            // The -4 cancels the +4 camera shift above, so the character lines up horizontally
            // with the spawn point.
            m_curXoffset = -4f;
            Transform rememberParent = spawnPoint.parent;
            // Reparenting keeps the spawn point's world position, so its localPosition.y here is
            // its height in camera space; the old parent is restored right after.
            spawnPoint.parent = m_regularCam.transform;
            m_curYoffset = spawnPoint.localPosition.y;
            spawnPoint.parent = rememberParent;

            if (m_boxCol != null)
            {
                m_boxCol.enabled = false;
            }

            // Shows the Body child again, which TakeDamage hid.
            Transform body = transform.Find("Body");
            if (body)
            {
                body.gameObject.SetActive(true);
            }

            if (_animator)
            {
                _animator.Play("Idle");
            }
        }
    }

    public override void TakeDamage(int damage, GameObject instigator, DamageType _damageType)
    {
        // The damage argument is ignored and the full Health is passed to the base, so any damage
        // kills; the Body child is hidden as the death visual.
        _controller.SetHorizontalForce(0.0f);
        _controller.SetVerticalForce(0.0f);
        m_playerDie = true;
        m_regularCam.m_stopMove = true;

        Transform body = transform.Find("Body");
        if (body)
        {
            body.gameObject.SetActive(false);
        }

        base.TakeDamage(Health, instigator, _damageType);
    }

    public void SetWind(float _factor)
    {
        // Positive values push upward and negative ones downward; the value stays until it is
        // changed.
        m_windFactor = _factor;
    }

    public void StopPlayInputs(bool _stop)
    {
        // Blocks vertical movement entirely, wind included, and horizontal input, but horizontal
        // clamping and level-end drift still run.
        m_stopMovement = _stop;
    }
}
