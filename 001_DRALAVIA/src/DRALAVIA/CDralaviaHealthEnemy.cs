/*
 * Health for enemies that adds an invulnerability check, a death sequence timed by the animator,
 * coin drops and optional respawning. Awake looks up the AI, path, controller and animator on
 * RootGameobject when it is set, otherwise on this object, and may attach a respawn component.
 * When TakeDamage brings health to zero, it disables the movement scripts and calls DieStart,
 * which drops coins. Update then runs CheckDie each frame until the death animation has played,
 * and DieEnd hands over to DestroyObject. DestroyObject hides the enemy and either requests a
 * respawn or disables the scripts. Reset and OnStateReset undo a death and its dropped coins.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace DRALAVIA
{
    public class CDralaviaHealthEnemy : Health
    {
        public bool ForceCollisionPosition;
        public GameObject RootGameobject;
        /// <summary>
        /// Value dropped as coins on death; CreateCoins splits it into coins worth 10, 5 and 1.
        /// </summary>
        [HideInInspector]
        public int VC;

        protected CDralaviaAIWalk m_AIScript;
        protected CDralaviaEnemyTreestump m_AIScriptTreestump;
        protected CDralaviaCorgiController m_Controller;
        private Animator m_Animator;
        private CDralaviaEnemyRespawn m_RespawnScript;
        private CDralaviaPathMovement m_PathMovementScript;
        /// <summary>
        /// m_Dying spans from DieStart to DieEnd. m_DyingAnimation is set once the animator is in
        /// the death state and the countdown has begun.
        /// </summary>
        private bool m_Dying;
        private bool m_DyingAnimation;
        /// <summary>
        /// Overwritten with the death clip's length when its state is reached, then counted down to
        /// zero.
        /// </summary>
        public float DieDuration = 0.3f;
        public string DieAnimationName = string.Empty;
        public bool AutoCreateRigidbody = true;

        private Color m_flickerColor = new Color32(255, 255, 255, 150);

        protected virtual void Awake()
        {
            if (RootGameobject != null)
                m_Controller = RootGameobject.GetComponent<CDralaviaCorgiController>();
            else
                m_Controller = this.GetComponent<CDralaviaCorgiController>();

            if (RootGameobject != null)
                this.m_AIScript = this.RootGameobject.GetComponent<CDralaviaAIWalk>();
            else
                this.m_AIScript = this.GetComponent<CDralaviaAIWalk>();

            // The treestump AI is only looked for when there is no walking AI, so at most one of
            // the two is set.
            if (this.m_AIScript == null)
            {
                if (RootGameobject != null)
                    this.m_AIScriptTreestump = RootGameobject.GetComponent<CDralaviaEnemyTreestump>();
                else
                    this.m_AIScriptTreestump = this.GetComponent<CDralaviaEnemyTreestump>();
            }

            if (RootGameobject != null)
                this.m_PathMovementScript = RootGameobject.GetComponent<CDralaviaPathMovement>();
            else
                this.m_PathMovementScript = this.GetComponent<CDralaviaPathMovement>();

            // An animator on this object wins over one in its children.
            Animator animator = GetComponent<Animator>();
            if (animator != null)
            {
                m_Animator = animator;
            }
            else
            {
                animator = GetComponentInChildren<Animator>();
                if (animator != null)
                {
                    m_Animator = animator;
                }
            }

            // A respawn component is added to the root only when the AI can spawn, spawns and
            // respawns. A ReSpawnTime of zero or less keeps the component's own delay.
            if (this.m_AIScript != null
                && this.m_AIScript.CanSpawn()
                && this.m_AIScript.DoSpawn
                && this.m_AIScript.ReSpawn)
            {
                this.m_RespawnScript = this.RootGameobject.AddComponent<CDralaviaEnemyRespawn>();
                this.m_RespawnScript.Controller = this.m_Controller;
                this.m_RespawnScript.AIScript = this.m_AIScript;
                this.m_RespawnScript.PathMovementScript = this.m_PathMovementScript;
                this.m_RespawnScript.VisualObject = gameObject;
                if (this.m_AIScript.ReSpawnTime > 0)
                {
                    this.m_RespawnScript.RespawnDelay = this.m_AIScript.ReSpawnTime;
                }
            }

            // A kinematic body is added when none exists and AutoCreateRigidbody is set.
            if (AutoCreateRigidbody && GetComponent<Rigidbody2D>() == null)
            {
                Rigidbody2D r2d = gameObject.AddComponent<Rigidbody2D>();
                r2d.isKinematic = true;
            }
        }

        /// <summary>
        /// Only runs the death check while a death is under way.
        /// </summary>
        protected virtual void Update()
        {
            if (m_Dying)
            {
                this.CheckDie();
            }
        }

        public override void TakeDamage(int damage, GameObject instigator, DamageType _damageType)
        {
            // Potion damage bypasses the vulnerable checks; any other damage is ignored while
            // either AI reports it is not vulnerable.
            if (_damageType != DamageType.Potion)
            {
                if (this.m_AIScript != null && !this.m_AIScript.vulnerable
                    || this.m_AIScriptTreestump != null && !this.m_AIScriptTreestump.vulnerable)
                {
                    return;
                }
            }

            // Only melee hits carry this component; it decides the stomp-kill count and the hit
            // sound.
            CDralaviaMeleeWeapon convertWeapon = instigator.GetComponent<CDralaviaMeleeWeapon>();
            if (HurtEffect != null)
                Instantiate(HurtEffect, instigator.transform.position, this.transform.rotation);
            this.CurrentHealth -= damage;

            if (this.CurrentHealth <= 0)
            {
                if (convertWeapon != null
                && convertWeapon.Type == CDralaviaMeleeWeapon.MeleeType.StompAttack)
                {
                    CDralaviaGameDataManager.Instance.StompKills++;
                }
                if (this.m_AIScript != null)
                {
                    SimpleProjectile comvertProjectile = instigator.GetComponent<SimpleProjectile>();
                    // Turns the enemy when the hit came from behind. For example, an enemy facing
                    // right (x > 0) that is hit by a projectile moving right, or by something to
                    // its left, calls ChangeDirectionManual(true).
                    if ((this.m_AIScript.GetDirection().x > 0 && (comvertProjectile != null && comvertProjectile.Direction.x > 0 || this.transform.position.x > instigator.transform.position.x))
                        || (this.m_AIScript.GetDirection().x < 0 && (comvertProjectile != null && comvertProjectile.Direction.x < 0 || this.transform.position.x < instigator.transform.position.x))
                    )
                    {
                        this.m_AIScript.ChangeDirectionManual(true);
                    }
                }
                if (this.m_Animator != null)
                {
                    this.m_Animator.SetTrigger(CDralaviaAnimationStrings.DieHash);
                    // The death sound is chosen by the enemy type found on the root; with no root
                    // or no animator, no sound plays here.
                    if (this.RootGameobject != null)
                    {
                        if (this.RootGameobject.GetComponent<CDralaviaEnemyShaman>() != null)
                        {
                            CAudioManager.Instance.PlayAndFadeIn("sfx_eny_shaman_die_00");
                        }
                        else if (this.RootGameobject.GetComponent<CDralaviaEnemyGhost>() != null)
                        {
                            CAudioManager.Instance.PlayAndFadeIn("sfx_eny_ghost_die_00");
                        }
                        else if (this.RootGameobject.GetComponent<CDralaviaEnemyCrow>() != null
                        || this.RootGameobject.GetComponent<CDralaviaEnemyCrowB>() != null)
                        {
                            CAudioManager.Instance.PlayAndFadeIn("sfx_eny_crow_die_00");
                        }
                        else
                        {
                            CAudioManager.Instance.PlayAndFadeIn("sfx_eny_die_00");
                        }
                    }
                }
                if (LevelManager.Instance && !LevelManager.Instance.HasKillEnemy)
                {
                    LevelManager.Instance.HasKillEnemy = true;
                }
                // Scripts are disabled before DieStart so the enemy stops moving while the death
                // animation plays.
                this.DeactivateScripts();
                this.DieStart();
            }
            else
            {
                // The hit sound needs both a walking AI and a melee instigator.
                if (this.m_AIScript != null && convertWeapon != null)
                {
                    CAudioManager.Instance.PlayAndFadeIn("sfx_eny_hit");
                }
                StartCoroutine(Flicker(_initialColor, m_flickerColor, 0.08f));
                // Being hurt ends idle mode: attack-walk enemies always leave it, and others only
                // if CanEndIdle allows.
                if (this.m_AIScript != null && this.m_AIScript as CDralaviaAIAttackWalk != null)
                {
                    (this.m_AIScript as CDralaviaAIAttackWalk).DeactivateIdleMode();
                }
                else if (this.m_AIScript != null && this.m_AIScript.CanEndIdle())
                {
                    this.m_AIScript.DeactivateIdleMode();
                }
                // A little deer hunter starts homing on the player when hurt.
                if (this.m_AIScript != null && this.m_AIScript as CDralaviaEnemyLittleDeerHunter != null)
                {
                    (this.m_AIScript as CDralaviaEnemyLittleDeerHunter).ActivateHoming(CDralaviaGameManager.GetInstance().Player.gameObject);
                }
            }
        }

        /// <summary>
        /// Blinks exactly once, taking two steps of flickerSpeed, then returns to the normal look.
        /// _FlickerAmount is preferred over _Color when the shader has both.
        /// </summary>
        protected override IEnumerator Flicker(Color initialColor, Color flickerColor, float flickerSpeed)
        {
            if (this.GetComponent<Renderer>() != null)
            {
                if (this.GetComponent<Renderer>().material.HasProperty("_FlickerAmount"))
                {
                    for (int i = 0; i < 1; i++)
                    {
                        this.GetComponent<Renderer>().material.SetFloat("_FlickerAmount", 0);
                        yield return new WaitForSeconds(flickerSpeed);
                        this.GetComponent<Renderer>().material.SetFloat("_FlickerAmount", 1);
                        yield return new WaitForSeconds(flickerSpeed);
                    }
                    this.GetComponent<Renderer>().material.SetFloat("_FlickerAmount", 0);
                }
                else if (this.GetComponent<Renderer>().material.HasProperty("_Color"))
                {
                    for (int i = 0; i < 1; i++)
                    {
                        this.GetComponent<Renderer>().material.color = initialColor;
                        yield return new WaitForSeconds(flickerSpeed);
                        this.GetComponent<Renderer>().material.color = flickerColor;
                        yield return new WaitForSeconds(flickerSpeed);
                    }
                    this.GetComponent<Renderer>().material.color = initialColor;
                }
            }
        }

        protected void DieStart()
        {
            // Keeps a second lethal hit from spawning the coins twice.
            if (this.m_Dying)
                return;
            this.m_Dying = true;

            this.CreateCoins(true);

            if (this.m_AIScript != null)
                this.m_AIScript.OnDieStart();
        }

        protected void CheckDie()
        {
            if (!this.m_Dying)
                return;

            // With no death animation, or a hidden optimized AI, the enemy is destroyed at once.
            // The animator check below is then skipped.
            if (DieAnimationName == null || DieAnimationName == string.Empty
            || this.m_AIScript != null && this.m_AIScript.OptimizedState == OptimizedState.Hide)
            {
                this.DieEnd();
                return;
            }
            // The countdown does not start until the animator actually enters the named state. The
            // clip length read at that moment becomes the remaining time.
            if (!this.m_DyingAnimation)
            {
                if (m_Animator.GetCurrentAnimatorStateInfo(0).IsName(DieAnimationName))
                {
                    m_DyingAnimation = true;
                    DieDuration = m_Animator.GetCurrentAnimatorStateInfo(0).length;
                }
                else
                {
                    return;
                }
            }
            if (m_DyingAnimation)
            {
                // For example, a 0.5 s clip at 60 frames per second ends after about 30 frames.
                DieDuration -= Time.deltaTime;
                if (DieDuration <= 0f)
                {
                    this.DieEnd();
                }
            }
        }

        protected void DieEnd()
        {
            m_Dying = false;
            m_DyingAnimation = false;
            DestroyObject();
        }

        /// <summary>
        /// Splits VC greedily. A VC of 27 gives 2 gold (20), leaving 7, then 1 silver (5), leaving
        /// 2, then 2 copper, for 27 in total. A VC of zero or less drops nothing, since every count
        /// comes out as zero or less.
        /// </summary>
        protected void CreateCoins(bool disableCollision = false)
        {
            int maxGold = 10;
            int maxSilver = 5;
            int maxCopper = 1;
            Vector3 _pos = transform.position;

            int coinsPerVc = VC;
            int remainder = coinsPerVc % maxGold;
            int amount = (coinsPerVc - remainder) / maxGold;
            for (int i = 0; i < amount; i++)
            {
                InitCoin(LevelManager.Instance.m_coinPrefabsGold, _pos, maxGold, disableCollision);
            }
            coinsPerVc -= amount * maxGold;

            remainder = coinsPerVc % maxSilver;
            amount = (coinsPerVc - remainder) / maxSilver;
            for (int i = 0; i < amount; i++)
            {
                InitCoin(LevelManager.Instance.m_coinPrefabsSilver, _pos, maxSilver, disableCollision);
            }
            coinsPerVc -= amount * maxSilver;

            // With a divisor of 1 the remainder is always 0, so every leftover unit becomes a
            // copper coin.
            remainder = coinsPerVc % maxCopper;
            amount = (coinsPerVc - remainder) / maxCopper;
            for (int i = 0; i < amount; i++)
            {
                InitCoin(LevelManager.Instance.m_coinPrefabsCopper, _pos, maxCopper, disableCollision);
            }
        }

        protected void InitCoin(GameObject _objPrefab, Vector3 _pos, int _pointsToAdd, bool disableCollision)
        {
            // In shooter mode, coins drop from just above the enemy with sideways scatter, freeze
            // after 0.2 s and expire after 8 s. Otherwise they rise 1 to 1.5 units and keep their
            // physics.
            bool isShooter = MoreMountains.CorgiEngine.InputManager.Instance && MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions != null && MoreMountains.CorgiEngine.InputManager.Instance.m_playerActions.m_isShooter;

            GameObject coin = Instantiate(_objPrefab, _pos, _objPrefab.transform.rotation);
            if (isShooter)
            {
                coin.transform.position += new Vector3(Random.Range(-0.75f, 0.75f), 0.5f, 0f);
            }
            else
            {
                coin.transform.position += new Vector3(0, Random.Range(1, 1.5f), 0);
            }
            // A random push of -50 to 50 sideways and 30 to 60 upward is applied in the coin's
            // local frame.
            coin.GetComponent<Rigidbody2D>().AddRelativeForce(new Vector2(Random.Range(-50f, 50f), Random.Range(30f, 60f)));
            CDralaviaCoin coinComp = coin.GetComponent<CDralaviaCoin>();
            coinComp.PointsToAdd = _pointsToAdd;
            if (isShooter)
            {
                StartCoroutine(SetKinematic(coin));
                coinComp.LifeTime = 8f;
            }

            if (disableCollision)
            {
                // Receives the drop height, which is the enemy's y position before the coin offset
                // was added.
                coinComp.DisableCollisionUntilUnderHeight(_pos.y);
            }
            // Tracked so that OnStateReset can remove this enemy's coins.
            this.SpawnedCoins.Add(coinComp);
        }

        private List<CDralaviaCoin> SpawnedCoins = new List<CDralaviaCoin>();

        /// <summary>
        /// Destroys every coin this enemy dropped that still exists, then empties the list.
        /// </summary>
        public void OnStateReset()
        {
            foreach (CDralaviaCoin coin in this.SpawnedCoins)
            {
                if (coin)
                {
                    Destroy(coin.gameObject);
                }
            }
            this.SpawnedCoins.Clear();
        }

        private IEnumerator SetKinematic(GameObject _coin)
        {
            yield return new WaitForSeconds(0.2f);
            // The coin may already have been destroyed during the 0.2 s wait, so it is checked
            // first.
            if (_coin)
            {
                Rigidbody2D r2d = _coin.GetComponent<Rigidbody2D>();
                if (r2d)
                {
                    r2d.bodyType = RigidbodyType2D.Kinematic;
                    r2d.velocity = Vector2.zero;
                }
                else
                {
                    CDralaviaDebug.LogError("SetKinematic Coin: rigidbody invalid! obj name: " + this.gameObject.name);
                }
            }
        }

        protected void DeactivateScripts()
        {
            if (this.m_Controller != null)
                this.m_Controller.enabled = false;

            if (this.m_AIScript != null)
                this.m_AIScript.enabled = false;

            if (this.m_PathMovementScript != null)
                this.m_PathMovementScript.enabled = false;

            // The controller's per-frame update is paused only for enemies that will not respawn.
            if (this.m_RespawnScript == null && this.m_Controller)
                this.m_Controller.ChangeActiveUpdate(false);

            if (this.m_AIScript != null && this.m_AIScript.ItemSpriteCollider)
                this.m_AIScript.ItemSpriteCollider.enabled = false;
        }

        protected override void DestroyObject()
        {
            if (DestroyEffect != null)
            {
                GameObject instantiatedEffect = (GameObject)Instantiate(DestroyEffect, transform.position, transform.rotation);
                instantiatedEffect.transform.localScale = transform.localScale;
            }

            if (PointsWhenDestroyed != 0)
            {
                GameManager.Instance.AddPoints(PointsWhenDestroyed);
            }

            // With a respawn component, only this visual object is hidden, so the root that
            // carries the respawn component stays active. Without one, the whole root is hidden.
            if (this.m_RespawnScript == null && this.RootGameobject != null)
                this.RootGameobject.SetActive(false);
            else
                gameObject.SetActive(false);

            if (this.m_AIScript)
                this.m_AIScript.Died = true;

            // Either a respawn is requested or the scripts are disabled again.
            if (this.m_RespawnScript != null)
                this.m_RespawnScript.RequestRespawn();
            else
                this.DeactivateScripts();
        }

        /// <summary>
        /// Restores full health and clears the death flags so CheckDie stops; this does not
        /// re-enable scripts or objects.
        /// </summary>
        public void Reset()
        {
            CurrentHealth = InitialHealth;
            m_Dying = false;
            m_DyingAnimation = false;
        }
    }
}
