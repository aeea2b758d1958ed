using UnityEngine;
using UnityEngine.Events;

namespace DRALAVIA
{
    /// <summary>
    /// Holds the two seasons of a level and switches between them: cameras, the player's platform
    /// collisions, season objects and sprites, the season containers and the listeners. Season B
    /// costs mana while it lasts; when the mana runs out the level switches back to season A.
    /// The switch button reaches SwitchSeason through the InputManager.
    /// (Kept in its own file because CDralaviaSeasonManager.cs holds the container and object
    /// classes.)
    /// </summary>
    public class CDralaviaSeasonManager : MonoBehaviour
    {
        /// <summary>
        /// A and B are the generic seasons of a level; NONE and None both mean "no season".
        /// </summary>
        public enum Season
        {
            A = 0,
            B,
            Autumn,
            Winter,
            FifthSeason,
            NONE,
            None = NONE
        }

        /// <summary>
        /// Value of a tile's "TileType" parameter; NONE is a plain tile.
        /// </summary>
        public enum CustomTileProperty
        {
            NONE = 0
        }

        public static CDralaviaSeasonManager Instance = null;

        public Season SeasonA = Season.A;
        public Season SeasonB = Season.B;

        public CDralaviaSeasonContainer[] SeasonContainers;

        /// <summary>
        /// Mana the player needs to switch to season B.
        /// </summary>
        public float MinManaToSwitchSeason = 30.0f;
        /// <summary>
        /// Mana taken per second while season B lasts, outside boss fights.
        /// </summary>
        public float ManaCostPerSecond = 25.0f;

        /// <summary>
        /// Handed to the camera manager: the camera move runs as its own transition.
        /// </summary>
        public bool ExtendedSeasonSwitch = false;

        private Season m_CurrentSeason;
        private SeasonChangeEvent m_SeasonChangeEvent = new SeasonChangeEvent();

        protected void Awake()
        {
            Instance = this;
            m_CurrentSeason = SeasonA;
        }

        protected void Start()
        {
            SetContainersActive();
        }

        protected void Update()
        {
            // The current season's enemy layer follows the player's invulnerability every frame.
            CDralaviaCharacterBehavior player = GetPlayer();
            if (player)
            {
                player.SetSeasonIgnoreLayerCollision();
            }

            if (IsCurrentSeason(SeasonB))
            {
                ChargeMana();
            }
        }

        internal static void ResetInternal()
        {
            Instance = null;
        }

        public bool IsCurrentSeason(Season _season)
        {
            return m_CurrentSeason == _season;
        }

        public float GetMinManaToSwitchSeason()
        {
            return MinManaToSwitchSeason;
        }

        public void AddListener(UnityAction<bool> _seasonChangedToB)
        {
            m_SeasonChangeEvent.AddListener(_seasonChangedToB);
        }

        public void RemoveListener(UnityAction<bool> _seasonChangedToB)
        {
            m_SeasonChangeEvent.RemoveListener(_seasonChangedToB);
        }

        /// <summary>
        /// Switches to the other season (the switch button). Season B needs the minimum mana,
        /// otherwise the mana bar shows it is empty; in boss fights the boss decides and seasons
        /// cost no mana. Going back to season A is always allowed.
        /// </summary>
        public void SwitchSeason()
        {
            if (IsCurrentSeason(SeasonA))
            {
                CDralaviaCharacterBehavior player = GetPlayer();
                if (player && !player.BehaviorState.InBossFight && player.ManaFox < GetMinManaToSwitchSeason())
                {
                    if (CDralaviaGUIManager.GetInstance() && CDralaviaGUIManager.GetInstance().ManaBarUI)
                    {
                        CDralaviaGUIManager.GetInstance().ManaBarUI.PlayIsEmpty();
                    }
                    return;
                }
            }

            SetSeason(IsCurrentSeason(SeasonA) ? SeasonB : SeasonA);
        }

        /// <summary>
        /// Does nothing when the season is already current, so the collision layers are only
        /// added and removed in turn.
        /// </summary>
        public void SetSeason(Season _season)
        {
            if (IsCurrentSeason(_season))
            {
                return;
            }

            m_CurrentSeason = _season;
            bool toB = _season == SeasonB;

            if (CDralaviaCameraManager.Instance)
            {
                CDralaviaCameraManager.Instance.DoSwitch(_season, SeasonA, SeasonB, false, ExtendedSeasonSwitch);
            }

            CDralaviaCharacterBehavior player = GetPlayer();
            if (player)
            {
                CDralaviaCorgiController controller = player.GetComponent<CDralaviaCorgiController>();
                if (controller)
                {
                    // Remove first, then add, so the player never stands on both seasons at once.
                    controller.CollisionsWithSeasonA(!toB);
                    controller.CollisionsWithSeasonB(toB);
                }
                player.SetSeasonIgnoreLayerCollision();

                if (toB)
                {
                    player.SeasonChangeStart(_season);
                }
                else
                {
                    player.SeasonChangeEnd(_season);
                }
            }

            foreach (CDralaviaSeasonObject seasonObject in FindObjectsOfType<CDralaviaSeasonObject>())
            {
                seasonObject.SeasonChange(!toB);
            }

            foreach (CDralaviaSeasonSprite seasonSprite in FindObjectsOfType<CDralaviaSeasonSprite>())
            {
                if (seasonSprite.SpriteRenderer != null)
                {
                    seasonSprite.SpriteRenderer.sprite = toB ? seasonSprite.SpriteSeasonSwitch : seasonSprite.SpriteSeasonStart;
                }
            }

            SetContainersActive();

            if (CDralaviaGUIManager.GetInstance())
            {
                if (toB)
                {
                    CDralaviaGUIManager.GetInstance().StartManaUIAnimationLoop();
                }
                else
                {
                    CDralaviaGUIManager.GetInstance().StopManaUIAnimationLoop();
                }
            }

            m_SeasonChangeEvent.Invoke(toB);
        }

        /// <summary>
        /// Turns the tilemaps of both seasons on again, as they are at the level start.
        /// </summary>
        public void ResetTilemaps()
        {
            SetTilemapObjectsActive(SeasonA, true);
            SetTilemapObjectsActive(SeasonB, true);
        }

        public void SetTilemapObjectsActive(Season _season, bool _active)
        {
            if (SeasonContainers == null)
            {
                return;
            }

            foreach (CDralaviaSeasonContainer container in SeasonContainers)
            {
                if (container.Season == _season && container.TilemapLevelSegment)
                {
                    container.TilemapLevelSegment.gameObject.SetActive(_active);
                }
            }
        }

        private void ChargeMana()
        {
            CDralaviaCharacterBehavior player = GetPlayer();
            if (!player || player.BehaviorState.InBossFight)
            {
                return;
            }

            player.ManaFox -= ManaCostPerSecond * Time.deltaTime;
            if (player.ManaFox <= 0.0f)
            {
                SetSeason(SeasonA);
            }
        }

        /// <summary>
        /// Shows the objects and effects of the current season's containers and hides the others.
        /// </summary>
        private void SetContainersActive()
        {
            if (SeasonContainers == null)
            {
                return;
            }

            foreach (CDralaviaSeasonContainer container in SeasonContainers)
            {
                bool active = IsCurrentSeason(container.Season);
                if (container.SeasonObjects)
                {
                    container.SeasonObjects.SetActive(active);
                }
                if (container.SeasonFx)
                {
                    container.SeasonFx.SetActive(active);
                }
            }
        }

        private CDralaviaCharacterBehavior GetPlayer()
        {
            if (!CDralaviaGameManager.GetInstance())
            {
                return null;
            }
            return CDralaviaGameManager.GetInstance().Player as CDralaviaCharacterBehavior;
        }
    }
}
