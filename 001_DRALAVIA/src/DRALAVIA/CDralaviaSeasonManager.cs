/*
 * Holds the per-season assets of a level segment in a serializable container, and provides a
 * component that swaps two child groups, ElementsSeasonA and ElementsSeasonB, when SeasonChange is
 * called. A change can be deferred until the player is within 12 units, can push the player clear
 * of the object first, and a switch to B can be delayed by half a second; Update drives both the
 * delay and the deferred request. After any change the cached effects of both groups are shown
 * again. Objects with LateSeasonChange also listen to the season manager to zero and later restore
 * the friction and force of surface modifiers under ElementsSeasonA.
 */
#region Usings

using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.Events;

#endregion

namespace DRALAVIA {
    /// <summary>
    /// Contains all Season Elements in specific position in a hierarchy.
    /// The special styling for a season will be in a game object container for each season
    /// </summary>
    [System.Serializable]
    public class CDralaviaSeasonContainer
    {

        public CDralaviaSeasonManager.Season Season = CDralaviaSeasonManager.Season.A;
        public CreativeSpore.SuperTilemapEditor.TilemapGroup TilemapLevelSegment;

        [HideInInspector]
        public int[] TilemapLayer;

        /// <summary>
        /// Two Backgrounds for each season. Normal bacgrkound is ForgroundImage and (Moon|Sun)Background is BackgroundImage 
        /// </summary>
        public GameObject ParallaxBackground;

        [HideInInspector]
        public SpriteRenderer[] ParallaxRenderer;
        [HideInInspector]
        public ParticleSystem[] ParallaxParticleEffects;

        /// <summary>
        /// All Objects for the season including special actors, which will be used for handling the switching
        /// </summary>
        public GameObject SeasonObjects;

        /// <summary>
        /// All Special Effects for the season like particles. This game object is normaly outside the Level segment.
        /// </summary>
        public GameObject SeasonFx;
    }

    /// <summary>
    /// Contains two different season objects which is shown only in specific seasons
    /// </summary>
    public class CDralaviaSeasonObject : MonoBehaviour
    {
        /// <summary>
        /// When false, ActivateObjects leaves both groups as they are, but the effects are still
        /// shown again and the player push still applies.
        /// </summary>
        public bool DoObjectActivation = true;

        public bool ReactivateSeasonEffect;
        public GameObject ElementsSeasonA;
        public GameObject ElementsSeasonB;

        /// <summary>
        /// Season in which the push applies; leaving it at Season.A turns the push off.
        /// </summary>
        public CDralaviaSeasonManager.Season MoveCauseCollisionSeason;
        /// <summary>
        /// Only x limits the push range; the push sets the player's x to this object's x plus the
        /// offset x and adds the offset y.
        /// </summary>
        public Vector2 MoveCauseCollisionOffset;

        /// <summary>
        /// Only for Season A. If clicked, the change to the B season will happen much later
        /// </summary>
        public bool LateSeasonChange;
        /// <summary>
        /// Counts down in Update while above zero; crossing zero applies the stored request once.
        /// </summary>
        float m_LateSeasonChangeTimer = 0;
        bool m_RequestLateSeasonChange_ActivateSeasonA;
        float DefaultLateSeasonChangeTimer = 0.5f;

        CAutoDestruct[] m_EffectsSeasonA;
        CAutoDestruct[] m_EffectsSeasonB;

        SurfaceModifier[] modifiers;
        /// <summary>
        /// Friction and force values saved when switching to B and written back when switching to
        /// A.
        /// </summary>
        float[] modifierFriction;
        Vector2[] modifierForce;

        public bool DoPositionActivation = true;
        /// <summary>
        /// Season requested while the player was out of range; None when nothing is pending.
        /// </summary>
        SeasonRequest m_RequestPositionActivation;

        // Use this for initialization

        void Start()
        {
            // Effects are cached before the first change, so later calls work on the same arrays.
            InitSeasonEffects();
            if (LateSeasonChange)
            {
                if (ElementsSeasonA)
                    modifiers = ElementsSeasonA.GetComponentsInChildren<SurfaceModifier>();
                // Registered only for LateSeasonChange objects, matching the removal in OnDestroy;
                // the modifiers are those under ElementsSeasonA at Start.
                CDralaviaSeasonManager.Instance.AddListener(OnChangeModifier);
            }
        }

        void OnDestroy()
        {
            if (LateSeasonChange)
            {
                CDralaviaSeasonManager.Instance.RemoveListener(OnChangeModifier);
            }
        }

        // Update is called once per frame
        void Update()
        {
            if (m_LateSeasonChangeTimer > 0)
            {
                m_LateSeasonChangeTimer -= Time.deltaTime;

                if (m_LateSeasonChangeTimer <= 0)
                {
                    ActivateObjects(m_RequestLateSeasonChange_ActivateSeasonA);
                }
            }

            // A deferred request is retried every frame and applied as soon as the player comes in
            // range; SeasonChange then clears it.
            if (m_RequestPositionActivation != SeasonRequest.None && IsInPlayerRange())
            {
                SeasonChange(m_RequestPositionActivation == SeasonRequest.SeasonA);
            }
        }

        void InitSeasonEffects()
        {
            // Each group is scanned only once, so effects added to it later are not picked up.
            if (ElementsSeasonA && m_EffectsSeasonA == null)
            {
                m_EffectsSeasonA = ElementsSeasonA.GetComponentsInChildren<CAutoDestruct>();

                if (CGenerals.OptimizedSeasonObjectsEffects)
                {
                    for (int SeasonAIndex = 0; SeasonAIndex < m_EffectsSeasonA.Length; SeasonAIndex++)
                        m_EffectsSeasonA[SeasonAIndex].DestructType = CAutoDestruct.EDestructType.EDDT_Parent;
                }
            }
            if (ElementsSeasonB && m_EffectsSeasonB == null)
            {
                m_EffectsSeasonB = ElementsSeasonB.GetComponentsInChildren<CAutoDestruct>();

                if (CGenerals.OptimizedSeasonObjectsEffects)
                {
                    for (int i = 0; i < m_EffectsSeasonB.Length; i++)
                        m_EffectsSeasonB[i].DestructType = CAutoDestruct.EDestructType.EDDT_Parent;
                }
            }
        }

        public void SeasonChange(bool _ActivateSeasonA)
        {
            // With range optimisation on, an out-of-range object only records the requested
            // season; a second call before the player arrives overwrites it.
            if (CGenerals.OptimizedSeasonObjectsRange && DoPositionActivation && !IsInPlayerRange())
            {
                m_RequestPositionActivation = _ActivateSeasonA ? SeasonRequest.SeasonA : SeasonRequest.SeasonB;
                return;
            }

            // Move Object
            if (MoveCauseCollisionSeason != CDralaviaSeasonManager.Season.A)
            {
                // Example: object at x 5, player at x 6, offset (2, 0): the gap 1 is under 2, so
                // the player is moved to x 7.
                CharacterBehavior player = CDralaviaGameManager.GetInstance().Player;
                float xDif = player.transform.position.x - transform.position.x;
                if (CDralaviaSeasonManager.Instance.IsCurrentSeason(MoveCauseCollisionSeason) && Mathf.Abs(xDif) < Mathf.Abs(MoveCauseCollisionOffset.x))
                {
                    player.transform.position += (Vector3)MoveCauseCollisionOffset - new Vector3(xDif, 0f, 0f);
                }
            }

            InitSeasonEffects();

            // The delayed path is taken only for a switch to B that is not resuming a deferred
            // request, so a deferred change shows at once when the player arrives.
            if (LateSeasonChange && !_ActivateSeasonA && m_RequestPositionActivation == SeasonRequest.None)
            {
                RequestLateSeasonChange(_ActivateSeasonA);
            }
            else
            {
                ActivateObjects(_ActivateSeasonA);
            }

            // Both groups' effects are shown again whichever season is active; with the
            // optimisation flag the component is enabled and Unhide is called, otherwise the
            // effect object is activated.
            if (m_EffectsSeasonA != null && m_EffectsSeasonA.Length > 0)
            {
                for (int SeasonAIndex = 0; SeasonAIndex < m_EffectsSeasonA.Length; SeasonAIndex++)
                {
                    if (CGenerals.OptimizedSeasonObjectsEffects)
                    {
                        if (m_EffectsSeasonA[SeasonAIndex].enabled == false)
                        {
                            m_EffectsSeasonA[SeasonAIndex].enabled = true;
                        }
                        m_EffectsSeasonA[SeasonAIndex].Unhide();
                    }
                    else
                    {
                        m_EffectsSeasonA[SeasonAIndex].gameObject.SetActive(true);
                    }
                }
            }
            if (m_EffectsSeasonB != null && m_EffectsSeasonB.Length > 0)
            {
                for (int SeasonBIndex = 0; SeasonBIndex < m_EffectsSeasonB.Length; SeasonBIndex++)
                {
                    if (CGenerals.OptimizedSeasonObjectsEffects)
                    {
                        if (m_EffectsSeasonB[SeasonBIndex].enabled == false)
                        {
                            m_EffectsSeasonB[SeasonBIndex].enabled = true;
                        }
                        m_EffectsSeasonB[SeasonBIndex].Unhide();
                    }
                    else
                    {
                        m_EffectsSeasonB[SeasonBIndex].gameObject.SetActive(true);
                    }
                }
            }
            m_RequestPositionActivation = SeasonRequest.None;
        }

        void RequestLateSeasonChange(bool _ActivateSeasonA)
        {
            // Restarts the half-second delay; a second request before it runs out replaces the
            // first.
            m_LateSeasonChangeTimer = DefaultLateSeasonChangeTimer;
            m_RequestLateSeasonChange_ActivateSeasonA = _ActivateSeasonA;
        }

        void OnChangeModifier(bool _seasonChangeToB)
        {
            if (!LateSeasonChange || modifiers == null || modifiers.Length <= 0)
                return;
            if (_seasonChangeToB)
            {
                // The arrays are sized to the modifier count and filled with the current values
                // before these are zeroed.
                modifierFriction = new float[modifiers.Length];
                modifierForce = new Vector2[modifiers.Length];
                for (int i = 0; i < modifiers.Length; i++)
                {
                    modifierFriction[i] = modifiers[i].Friction;
                    modifiers[i].Friction = 0f;
                    modifierForce[i] = modifiers[i].AddedForce;
                    modifiers[i].AddedForce = Vector2.zero;
                }
            }
            else
            {
                for (int i = 0; i < modifiers.Length; i++)
                {
                    // Nothing is written back until a switch to B has saved values.
                    if (modifierForce != null && modifierForce.Length > i)
                    {
                        modifiers[i].Friction = modifierFriction[i];
                        modifiers[i].AddedForce = modifierForce[i];
                    }
                }
            }
        }

        void ActivateObjects(bool _ActivateSeasonA)
        {
            if (DoObjectActivation)
            {
                // SetActive is called only when the state differs: A ends active exactly when
                // _ActivateSeasonA is true, and B ends in the opposite state.
                if (ElementsSeasonA && ElementsSeasonA.activeSelf != _ActivateSeasonA)
                {
                    ElementsSeasonA.SetActive(_ActivateSeasonA);
                }
                if (ElementsSeasonB && ElementsSeasonB.activeSelf == _ActivateSeasonA)
                {
                    ElementsSeasonB.SetActive(!_ActivateSeasonA);
                }
            }
        }

        public bool IsInPlayerRange()
        {
            // Uses the 2D distance, so depth is ignored; the object counts as in range below 12
            // units.
            const float MaxDistance = 12f;
            return Vector2.Distance(CDralaviaGameManager.GetInstance().Player.transform.position, transform.position) < MaxDistance;
        }
    }
}
