/*
 * A chest that opens when hit by an instigator with a MeleeWeapon: SetLooted plays the open
 * animation and sound, spawns the loot for its ChestType, counts the treasure, checks the
 * treasure-hunter achievement, and disables its collider and itself. It registers with the level
 * state so its looted flag can be captured and restored; restoring to unlooted destroys the
 * spawned loot, closes the chest and takes the treasure back off the count. OnEnable only shows
 * bottle and grindstone chests as open when the level info says their item was already collected.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace DRALAVIA
{
    public class TreasureChest : CDralaviaHealthEnemy, IStateSerializer
    {
        private bool m_looted;
        public EChestType ChestType;
        
        // Spawn template
        [Space(10)]
        [Header("Spawn Templates")]
        public GameObject BottleTemplate;
        public GameObject GrindStoneTemplate;
        public GameObject GhostTemplate;
        [Tooltip("Index of the GrindStone, if this chest drops a grindstone. Must be either 0 or 1 as not more than 2 grindstones can be in a level.")]
        public int GrindStoneIndex = -1;
        
        /// <summary>
        /// Last object spawned from a template, destroyed when the chest is reset to unlooted.
        /// </summary>
        private GameObject SpawnedObject;
        public Vector3 GrindStoneOffset;
        public Vector3 GhostOffset;
        public Vector3 BottleOffset;

		protected override void Awake()
		{
			base.Awake();
            // Registered in Awake so the level state can capture and reset this chest.
            Singleton<CDralaviaLevelState>.Instance.RegisterSerializer(this);
            VC = CStaticDataManager.Instance.GetInt("EmptyChestLoot");
		}

		protected override void OnEnable()
		{
            base.OnEnable();
            Animator MyAnimator = GetComponent<Animator>();
            CDralaviaLevelInfo LevelInfo = CDralaviaGameManager.GetInstance().GetLevelInfo();
            // Only the animator is set here; m_looted stays false, so a hit still loots the chest,
            // and SetLooted then skips spawning items already collected.
            switch (ChestType)
            {
                case EChestType.Bottle:
                    if (LevelInfo.BottleCollected && MyAnimator)
                    {
                        MyAnimator.SetBool("Open", true);
                    }
                    break;
                case EChestType.GrindStone:
                    if (GrindStoneIndex == 0 || GrindStoneIndex == 1)
                    {
                        if (LevelInfo.GrindStones[GrindStoneIndex] && MyAnimator)
                        {
                            MyAnimator.SetBool("Open", true);
                        }
                    }
                    break;
                default:
                    break;
            }
            
		}

		private void SetLooted(bool Looted)
        {
            // Repeated calls with the same value do nothing, so a second hit never spawns loot
            // twice.
            if (m_looted == Looted)
            {
                return;
            }

            // If unlooting
            if (!Looted && SpawnedObject != null)
            {
                Destroy(SpawnedObject);
                SpawnedObject = null;
            }

            // Set animator
            Animator anim = GetComponent<Animator>();
            if (anim != null)
            {
                anim.SetBool("Open", Looted);
            }

            // If looting
            if (Looted)
            {
                // Play the chest open sound effect.
                CAudioManager.Instance.PlayAndFadeIn("sfx_ui_treasure_open_00");

                // Find and spawn the sprites
                switch(ChestType)
                {
                    case EChestType.Gold:
                        CreateCoins(true);
                        break;

                    case EChestType.Bottle:
                        // An already collected bottle is not spawned again, but the treasure count
                        // below still rises.
                        if(CDralaviaGameManager.GetInstance().IsBottleCollected())
                        {
                            break;
                        }
                        SpawnTemplate(BottleTemplate, BottleOffset);

                        break;

                    case EChestType.GrindStone:
                        if (CDralaviaGameManager.GetInstance().IsGrindStoneCollected(GrindStoneIndex))
                        {
                            break;
                        }
                        GameObject GrindStone = SpawnTemplate(GrindStoneTemplate, GrindStoneOffset);
                        if (GrindStone != null)
                        {
                            // The spawned grindstone is given this chest's GrindStoneIndex as its
                            // ItemId.
                            GrindStone.GetComponent<CDralaviaPickupGrindStone>().ItemId = GrindStoneIndex;
                        }
                        break;

                    case EChestType.Ghost:
                        SpawnTemplate(GhostTemplate, GhostOffset);
                        if (GhostTemplate)
                            CAudioManager.Instance.PlayAndFadeIn("sfx_eny_chest_ghost_appear_00");
                        break;

                    default:
                        break;
                }
                // Increase treasure count
                CDralaviaGameDataManager.Instance.TreasureCount++;

                CDralaviaAchievementManager.Instance.CheckAchievements(CDralaviaAchievementManager.Achievements.TreasureHunter);
            }

            m_looted = Looted;
            Collider2D MyCollider = GetComponent<Collider2D>();
            if (MyCollider != null)
            {
                // While looted, the collider and this component are off; unlooting turns both back
                // on.
                MyCollider.enabled = !Looted;
            }
            enabled = !Looted;
        }

        public override void TakeDamage(int damage, GameObject instigator, DamageType _damageType)
        {
            // Hits without a MeleeWeapon on the instigator are ignored, as are the damage amount
            // and type; the base TakeDamage is not called.
            if ( instigator.GetComponent<MeleeWeapon>() == null)
            {
                return;
            }

            SetLooted(true);
        }

        public CDralaviaObjectState CaptureState()
        {
            // Only the looted flag is recorded.
            CTreasureChestState SerializedState = new CTreasureChestState();
            SerializedState.Looted = m_looted;
            return SerializedState;
            
        }
        public void ResetToState(CDralaviaObjectState State)
        {
            CTreasureChestState serializedState = State as CTreasureChestState;

            // Undoes the count when the flag changes: a chest looted after the capture raised the
            // count from 5 to 6, and resetting it to unlooted brings it back to 5.
            if (m_looted != serializedState.Looted)
            {
                CDralaviaGameDataManager.Instance.TreasureCount--;
            }
            SetLooted(serializedState.Looted);
        }

        /**
         * \fn GameObject SpawnTemplate(GameObject Template, Vector3 Offset)
         * \brief Spawns sprites above the Chest.
         */
        private GameObject SpawnTemplate(GameObject Template, Vector3 Offset)
        {
            // A missing template spawns nothing and leaves SpawnedObject unchanged.
            if (Template == null)
            {
                return null;
            }
            GameObject NewTemplate = Instantiate(Template) as GameObject;
            SpawnedObject = NewTemplate;
            // The instance is placed at the chest position plus the offset and is not parented to
            // the chest.
            NewTemplate.transform.position = transform.position + Offset;
            return NewTemplate;
	    }

    }
}
