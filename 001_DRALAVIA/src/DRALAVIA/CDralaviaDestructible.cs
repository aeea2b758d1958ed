/*
 * A breakable prop. When hit by a melee weapon, it plays a sound chosen by the subclass, may drop
 * a mana or health pickup, and then breaks through the inherited destroy logic. The drop comes
 * from a weighted roll over probabilities read from static data, under key names set by
 * SetDestructionNames. The fill amounts come from SetPickupBalancingValues and are written into
 * the spawned pickup. While intact, the prop periodically shows one of up to two sparkle effects
 * at a random spot around its box collider. ResetToState uses the remembered pickup to remove it
 * on restore.
 */
using DRALAVIA;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace DRALAVIA
{
    public class CDralaviaDestructible : CDralaviaDestroyItem
    {
        public enum PickupType
        {
            Random = 0,
            Mana,
            Health,
        };

        /// <summary>
        /// Random rolls over all four pickups; Mana and Health limit the roll to the two sizes of
        /// that kind.
        /// </summary>
        public PickupType Type = PickupType.Random;

        public GameObject SparkleEffectPrefab1;
        public GameObject SparkleEffectPrefab2;
        public Vector2 SparkleOffset;
        /// <summary>
        /// Sparkle instances are created once as children. They are kept here so ShowSparkle can
        /// move and reactivate the same objects.
        /// </summary>
        private CAutoDestruct m_SparkleEffectScript1;
        private CAutoDestruct m_SparkleEffectScript2;
        /// <summary>
        /// Seconds until the next sparkle. Update stops counting at or below zero, and ShowSparkle
        /// sets a new delay.
        /// </summary>
        private float m_SparkleTimer;
        private BoxCollider2D m_Collider;

        /// <summary>
        /// The last pickup this prop spawned, kept so ResetToState can remove it.
        /// </summary>
        private GameObject SpawnedPickup;

        /// <summary>
        /// Static-data keys for the drop probabilities, chosen by SetDestructionNames so subclasses
        /// can read other entries.
        /// </summary>
        protected string m_nameManaSmall;
        protected string m_nameManaBig;
        protected string m_nameHeartSmall;
        protected string m_nameHeartBig;
        /// <summary>
        /// Amounts written into a spawned pickup, read once in Awake.
        /// </summary>
        protected int m_addManaSmall;
        protected int m_addManaBig;
        protected int m_addHeartSmall;
        protected int m_addHeartBig;

        protected override void Awake()
        {
            base.Awake();
            m_Collider = GetComponent<BoxCollider2D>();
            // Called from Awake, so an override's names are in place before any hit reads them.
            SetDestructionNames();

            if (SparkleEffectPrefab1)
            {
                GameObject NewObj = Instantiate(SparkleEffectPrefab1, transform);
                NewObj.transform.localPosition = Vector3.zero;
                m_SparkleEffectScript1 = NewObj.GetComponent<CAutoDestruct>();
                // GetComponent must find a CAutoDestruct on the sparkle prefab, or this assignment
                // throws.
                m_SparkleEffectScript1.DestructType = CAutoDestruct.EDestructType.ParticleCheck;
                m_SparkleEffectScript1.Reinit = true;
            }

            if (SparkleEffectPrefab2)
            {
                GameObject NewObj = Instantiate(SparkleEffectPrefab2, transform);
                NewObj.transform.localPosition = Vector3.zero;
                m_SparkleEffectScript2 = NewObj.GetComponent<CAutoDestruct>();
                m_SparkleEffectScript2.DestructType = CAutoDestruct.EDestructType.ParticleCheck;
                m_SparkleEffectScript2.Reinit = true;
            }
            SetSparkleTimer();
            SetPickupBalancingValues();
        }

        /// <summary>
        /// Replaces the base Update, so only the sparkle countdown runs. Breaking disables the
        /// component, which ends the sparkles.
        /// </summary>
        protected override void Update()
        {
            if (m_SparkleTimer > 0.0f)
            {
                m_SparkleTimer -= Time.deltaTime;
                if (m_SparkleTimer <= 0.0f)
                    ShowSparkle();
            }
        }

        private void SetSparkleTimer()
        {
            // A fresh random delay between the two static-data bounds. For example, a minimum of 2
            // and a maximum of 5 give any delay from 2 to 5 seconds.
            m_SparkleTimer = Random.Range(CStaticDataManager.Instance.GetFloat("DestructibleSparkleDelayTimeMin"), CStaticDataManager.Instance.GetFloat("DestructibleSparkleDelayTimeMax"));
        }

        private void ShowSparkle()
        {
            // Integer Random.Range excludes its upper bound, so EffectId is 0 or 1 with equal
            // chance.
            int EffectId = Random.Range(0, 2);

            // The sparkle lands within ±20% of the collider size around the local origin, then
            // shifts by SparkleOffset. A 2 × 1 box gives x within ±0.4 and y within ±0.2. Without
            // a box collider the range is ±0.2 units.
            float ColliderRangeX = 0.2f, ColliderRangeY = 0.2f;
            if (m_Collider)
            {
                ColliderRangeX *= m_Collider.size.x;
                ColliderRangeY *= m_Collider.size.y;
            }

            // show any of the effects we have
            if ((EffectId == 0 || !m_SparkleEffectScript2) && m_SparkleEffectScript1)
            {
                // Effect 1 shows on a roll of 0, or whenever effect 2 is absent. Otherwise effect
                // 2 shows if it exists, so a prop with only one configured effect uses it for
                // every sparkle.
                m_SparkleEffectScript1.transform.localPosition = new Vector3(Random.Range(-ColliderRangeX, ColliderRangeX), Random.Range(-ColliderRangeY, ColliderRangeY), 0) + (Vector3)SparkleOffset;
                m_SparkleEffectScript1.gameObject.SetActive(true);
            }
            else
            {
                if (m_SparkleEffectScript2)
                {
                    m_SparkleEffectScript2.transform.localPosition = new Vector3(Random.Range(-ColliderRangeX, ColliderRangeX), Random.Range(-ColliderRangeY, ColliderRangeY), 0) + (Vector3)SparkleOffset;
                    m_SparkleEffectScript2.gameObject.SetActive(true);
                }
            }

            SetSparkleTimer();
        }

        public override void TakeDamage(int damage, GameObject instigator, DamageType _damageType)
        {
            if (m_destroyed == true)
            {
                return;
            }

            // if our enemy collides with a MeleeWeapon, we give damage to the character
            MeleeWeapon weapon = instigator.GetComponent<MeleeWeapon>();
            // Only hits whose instigator carries a MeleeWeapon get past this point.
            if (weapon == null)
            {
                return;
            }

            // The sound and the drop happen before the base call marks the prop destroyed and
            // hides it.
            PlaySound();
            CreatePickup();
            base.TakeDamage(damage, instigator, _damageType);
        }

        /// <summary>
        /// Builds parallel prefab, value and probability arrays for the configured type, rolls
        /// once, and spawns at most one pickup.
        /// </summary>
        protected void CreatePickup()
        {
            GameObject[] PickupTypes;
            float[] PickupProbabilities;
            int[] PickupValues;
            if (Type == PickupType.Random)
            {
                // Index order must match the value and probability arrays below; all three stay
                // aligned by index.
                PickupTypes = new GameObject[4];
                PickupTypes[0] = LevelManager.Instance.m_mana_small;    // mana 1
                PickupTypes[1] = LevelManager.Instance.m_health_small;  // heart 1
                PickupTypes[2] = LevelManager.Instance.m_mana_big;      // mana 2
                PickupTypes[3] = LevelManager.Instance.m_health_big;    // heart 2

                PickupValues = new int[4];
                PickupValues[0] = m_addManaSmall;
                PickupValues[1] = m_addHeartSmall;
                PickupValues[2] = m_addManaBig; 
                PickupValues[3] = m_addHeartBig;

                PickupProbabilities = new float[4];
                PickupProbabilities[0] = CStaticDataManager.Instance.GetFloat(m_nameManaSmall);
                PickupProbabilities[1] = CStaticDataManager.Instance.GetFloat(m_nameHeartSmall);
                PickupProbabilities[2] = CStaticDataManager.Instance.GetFloat(m_nameManaBig);
                PickupProbabilities[3] = CStaticDataManager.Instance.GetFloat(m_nameHeartBig);
            }
            else if (Type == PickupType.Mana)
            {
                PickupTypes = new GameObject[2];
                PickupTypes[0] = LevelManager.Instance.m_mana_small;    // mana 1
                PickupTypes[1] = LevelManager.Instance.m_mana_big;      // mana 2

                PickupValues = new int[2];
                PickupValues[0] = m_addManaSmall;
                PickupValues[1] = m_addManaBig;

                PickupProbabilities = new float[2];
                PickupProbabilities[0] = CStaticDataManager.Instance.GetFloat(m_nameManaSmall);
                PickupProbabilities[1] = CStaticDataManager.Instance.GetFloat(m_nameManaBig);
            }
            else
            {
                PickupTypes = new GameObject[2];
                PickupTypes[0] = LevelManager.Instance.m_health_small;  // heart 1
                PickupTypes[1] = LevelManager.Instance.m_health_big;    // heart 2

                PickupValues = new int[2];
                PickupValues[0] = m_addHeartSmall;
                PickupValues[1] = m_addHeartBig;

                PickupProbabilities = new float[2];
                PickupProbabilities[0] = CStaticDataManager.Instance.GetFloat(m_nameHeartSmall);
                PickupProbabilities[1] = CStaticDataManager.Instance.GetFloat(m_nameHeartBig);
            }

            if (PickupTypes == null || PickupProbabilities == null)
            {
                return;
            }

            // random selection
            float Probability = Random.Range(0.0f, 1.0f);

            GameObject PickupPrefab = null;
            float Sum = 0;
            int Value = 0;
            // Cumulative roll. With probabilities 0.3, 0.2, 0.1 and 0.05, a roll of 0.45 passes
            // the first sum of 0.3, stops at 0.5 and picks index 1, the small heart. Any roll at
            // or above the total of 0.65 drops nothing.
            for (int i = 0; i < PickupProbabilities.Length; i++)
            {
                Sum += PickupProbabilities[i];
                if (Probability < Sum)
                {
                    PickupPrefab = PickupTypes[i];
                    Value = PickupValues[i];
                    break;
                }
            }

            if (PickupPrefab != null)
            {
                // Every pickup prefab must carry a CDralaviaPickup, because its enabled flag is
                // read next.
                CDralaviaPickup prefabPickup = PickupPrefab.GetComponent<CDralaviaPickup>();

	            // avoid initialAwake setup and OnEnable to be called on adding pickup
                bool wasActive = PickupPrefab.activeSelf;
	            // Switching off both the prefab and its component makes Instantiate return an
	            // inactive copy. That lets IsDynamicallySpawned be set before the copy's Awake and
	            // OnEnable run.
	            bool wasEnabled = prefabPickup.enabled;
	            prefabPickup.enabled = false;
                PickupPrefab.SetActive(false);

                Vector3 SpawnPos = this.transform.position;
                // A prop at y 3.7 spawns its pickup at y 3.6. A prop at y -0.2 spawns it at y
                // -0.4, because FloorToInt rounds toward negative infinity.
                SpawnPos.y = Mathf.FloorToInt(SpawnPos.y) + 0.6f; // _DRALAVIA: make sure mana and coins always spawn at the same height

	            // Create Pickup
                GameObject Pickup = Instantiate(PickupPrefab, SpawnPos, PickupPrefab.transform.rotation);
                CDralaviaPickup p = Pickup.GetComponent<CDralaviaPickup>();
                p.IsDynamicallySpawned = true;
                
	            // Reactivate Prefab
                p.enabled = wasEnabled;
                prefabPickup.enabled = wasEnabled;
                PickupPrefab.SetActive(wasActive);
                // The copy is activated only after its flag is set; its amount is written right
                // after activation.
                Pickup.SetActive(true);

                // Activate Reward Object
                SetPickupInstanceValue(Pickup, Value);

                // store this instance to remove when reseting state
                SpawnedPickup = Pickup;
            }
        }

        /// <summary>
        /// Checks for mana first, then health. An object with neither component only logs an error
        /// and keeps its amount unchanged.
        /// </summary>
        protected void SetPickupInstanceValue(GameObject _pickupObj, int _valueToAdd)
        {
            CDralaviaPickupMana pickupMana = _pickupObj.GetComponent<CDralaviaPickupMana>();
            if (pickupMana)
            {
                pickupMana.ManaToAdd = _valueToAdd;
                return;
            }

            CDralaviaPickupHealth pickupHealth = _pickupObj.GetComponent<CDralaviaPickupHealth>();
            if (pickupHealth)
            {
                pickupHealth.HealToAdd = _valueToAdd;
                return;
            }

            CDralaviaDebug.LogError("SetPickupInstanceValue: pickuo script invalid! Obj name: " + _pickupObj.name);
        }

        public virtual void PlaySound()
        {
            // Implemented in subclasses
        }

        /// <summary>
        /// Keys for the drop probabilities; the frog variant replaces them with its own set.
        /// </summary>
        protected virtual void SetDestructionNames()
        {
            m_nameManaSmall = "DestructibleManaSmall";
            m_nameManaBig = "DestructibleManaBig";
            m_nameHeartSmall = "DestructibleHeartSmall";
            m_nameHeartBig = "DestructibleHeartBig";
        }

        /// <summary>
        /// The fill amounts come from shared static-data entries; none of the variants below
        /// override this.
        /// </summary>
        protected virtual void SetPickupBalancingValues()
        {
            m_addManaSmall = CStaticDataManager.Instance.GetInt("FillManaSmall");
            m_addManaBig = CStaticDataManager.Instance.GetInt("FillManaBig");
            m_addHeartSmall = CStaticDataManager.Instance.GetInt("FillHeartSmall");
            m_addHeartBig = CStaticDataManager.Instance.GetInt("FillHeartBig");
        }

        //_DRALAVIA: added for bonus stage leave/enter restart

        public override void ResetToState(CDralaviaObjectState State)
        {
            // The base call restores the flag and the active state. An intact state also destroys
            // the pickup dropped earlier, so the restored prop starts without its old drop; a
            // destroyed state keeps it.
            base.ResetToState(State);
            CDralaviaSerializedDestroyItem LocalState = (CDralaviaSerializedDestroyItem)State;
            if (!LocalState.Destroyed && SpawnedPickup)
            {
                Destroy(SpawnedPickup);
                SpawnedPickup = null;
            }
        }
    }
}

/// <summary>
/// Each sound variant below only adds its own break sound, since base.PlaySound does nothing.
/// </summary>
public class CDralaviaDestructibleCairn : CDralaviaDestructible
{
    public override void PlaySound()
    {
        base.PlaySound();
        CAudioManager.Instance.PlayAndFadeIn("sfx_dst_cairn_00", PlayType.Flow);
    }
}

public class CDralaviaDestructibleFlour : CDralaviaDestructible
{
    public override void PlaySound()
    {
        base.PlaySound();
        CAudioManager.Instance.PlayAndFadeIn("sfx_dst_flour_00", PlayType.Flow);
    }
}

public class CDralaviaDestructibleFlower : CDralaviaDestructible
{
    public override void PlaySound()
    {
        base.PlaySound();
        CAudioManager.Instance.PlayAndFadeIn("sfx_dst_flower_00", PlayType.Flow);
    }
}

/// <summary>
/// Uses frog-specific static-data keys for drop chances. It breaks only when the damage names the
/// frog itself as instigator, and its object stays active afterwards.
/// </summary>
public class CDralaviaDestructibleFrog : CDralaviaDestructible
{
    protected override void SetDestructionNames()
    {
        m_nameManaSmall = "FrogDestructibleManaSmall";
        m_nameManaBig = "FrogDestructibleManaBig";
        m_nameHeartSmall = "FrogDestructibleHeartSmall";
        m_nameHeartBig = "FrogDestructibleHeartBig";
    }

    public override void TakeDamage(int damage, GameObject instigator, DamageType _damageType)
    {
        if (m_destroyed == true)
        {
            return;
        }

        // Only damage that names this object as instigator counts; weapon hits are ignored.
        if (gameObject != instigator)
        {
            return;
        }

        PlaySound();
        CreatePickup();

        // Repeats the base destroy steps instead of calling base.TakeDamage, whose melee check
        // would reject an instigator without a MeleeWeapon.
        m_destroyed = true;
        enabled = false;
        Deactivate();
    }

    /// <summary>
    /// Unlike the base version, this leaves the object active and only spawns the effect; the
    /// disabled component stops the sparkles.
    /// </summary>
    protected override void Deactivate()
    {
        if (DestroyEffect != null)
        {
            GameObject VisualEffect = Instantiate(DestroyEffect, transform.position, transform.rotation);
            VisualEffect.transform.localScale = transform.localScale;
        }
    }
}

public class CDralaviaDestructibleMushroom : CDralaviaDestructible
{
    public override void PlaySound()
    {
        base.PlaySound();
        CAudioManager.Instance.PlayAndFadeIn("sfx_dst_mushroom_00", PlayType.Flow);
    }
}

public class CDralaviaDestructibleShells : CDralaviaDestructible
{
    public override void PlaySound()
    {
        base.PlaySound();
        CAudioManager.Instance.PlayAndFadeIn("sfx_dst_shells_00", PlayType.Flow);
    }
}

public class CDralaviaDestructibleUrn : CDralaviaDestructible
{
    public override void PlaySound()
    {
        base.PlaySound();
        CAudioManager.Instance.PlayAndFadeIn("sfx_dst_urn_00", PlayType.Flow);
    }
}
