/*
 * Keeps an enemy or item dormant until the player's character enters this trigger, then wakes it
 * and switches this trigger object off. Start registers the component with the level state, links
 * itself to the root's AI walker and calls SetAnimationSettings. When WaitForEvent is set, that
 * method stops the animator, hides the sprite, turns off the visual's polygon colliders, and
 * either disables or pauses the root's controller and AI. OnTriggerEnter2D undoes those steps,
 * optionally held back by season rules, and Update replays a stored trigger once the second season
 * is current. CaptureState and ResetToState save and restore the triggered and waiting flags and
 * reapply the dormant setup.
 */
using UnityEngine;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Saved state of a CDralaviaAnimationStart, restored through ResetToState.
    /// </summary>
    public class CDralaviaSerializedAnimationStart : CDralaviaObjectState
    {
        public bool Triggered;
        public bool WaitForEvent;
    }

    public class CDralaviaAnimationStart : MonoBehaviour, IStateSerializer
    {
        public enum StartType { Activate, Pause }

        /// <summary>
        /// Master switch for the dormant setup. It is cleared after the trigger fires, so a later
        /// SetAnimationSettings call leaves the object visible and running.
        /// </summary>
        public bool WaitForEvent;
        public bool HideSprite;
        public bool PauseAnimator;
        /// <summary>
        /// When set, a qualifying trigger is only remembered, and Update performs it once SeasonB
        /// is the current season.
        /// </summary>
        public bool WaitForSeasonChange = false;
        /// <summary>
        /// When not NONE, a trigger outside this season is dropped, not remembered, so the player
        /// has to enter again.
        /// </summary>
        public CDralaviaSeasonManager.Season WaitForSpecialSeason = CDralaviaSeasonManager.Season.NONE;
        public GameObject ItemVisualObject;
        public Animator ItemAnimator;
        public SpriteRenderer ItemSpriteRenderer;
        public GameObject RootGameobject;
        /// <summary>
        /// Activate disables the controller and AI components outright; Pause keeps them enabled
        /// but calls ChangeActiveUpdate(false) on both.
        /// </summary>
        public StartType Type = StartType.Activate;
        /// <summary>
        /// Lets the trigger run even when WaitForEvent is false, so the AI can be taken out of idle
        /// mode.
        /// </summary>
        public bool EndIdle;

        private CDralaviaCorgiController m_CorgiController;
        private CDralaviaAIWalk m_AIScript;
        private RuntimeAnimatedColliderSwitch m_ItemVisualRuntimeAnimatedColliderSwitch;
        private Collider2D[] m_ItemVisualAnimationColliders;
        private Collider2D m_ItemVisualAnimationColliderEnabled;
        /// <summary>
        /// Collider of the player's trigger, saved while waiting for the season change and replayed
        /// by Update.
        /// </summary>
        private Collider2D m_RequestStartCollider = null;
        private bool m_Triggered = false;
        public bool IsTriggered { get { return m_Triggered; } }


        // Use this for initialization
        protected virtual void Start()
        {
            MoreMountains.Tools.Singleton<CDralaviaLevelState>.Instance.RegisterSerializer(this);
            if (RootGameobject != null)
            {
                m_CorgiController = RootGameobject.GetComponent<CDralaviaCorgiController>();
                m_AIScript = RootGameobject.GetComponent<CDralaviaAIWalk>();
                if (m_AIScript != null)
                {
                    m_AIScript.AnimationStart = this;
                }
            }

            SetAnimationSettings();
        }

        protected void SetAnimationSettings()
        {
            if (WaitForEvent)
            {
                if (HideSprite || PauseAnimator)
                {
                    if (ItemAnimator != null)
                    {
                        ItemAnimator.enabled = false;
                        // Resets Spawned only on animators that define that parameter; the trigger
                        // sets it back to true.
                        if (ItemAnimator.HasParameter("Spawned"))
                        {
                            ItemAnimator.SetBool("Spawned", false);
                        }
                    }
                }

                if (HideSprite && ItemSpriteRenderer != null)
                {
                    ItemSpriteRenderer.enabled = false;
                }

                // Colliders come from the first of ItemVisualObject, ItemAnimator and
                // ItemSpriteRenderer that is set, checked in that order, and only
                // PolygonCollider2D components are collected.
                if (ItemVisualObject != null)
                {
                    m_ItemVisualAnimationColliders = ItemVisualObject.GetComponents<PolygonCollider2D>();
                    m_ItemVisualRuntimeAnimatedColliderSwitch = ItemVisualObject.GetComponent<RuntimeAnimatedColliderSwitch>();
                }
                else if (ItemAnimator != null)
                {
                    m_ItemVisualAnimationColliders = ItemAnimator.GetComponents<PolygonCollider2D>();
                    m_ItemVisualRuntimeAnimatedColliderSwitch = ItemAnimator.GetComponent<RuntimeAnimatedColliderSwitch>();
                }
                else if (ItemSpriteRenderer != null)
                {
                    m_ItemVisualAnimationColliders = ItemSpriteRenderer.GetComponents<PolygonCollider2D>();
                    m_ItemVisualRuntimeAnimatedColliderSwitch = ItemSpriteRenderer.GetComponent<RuntimeAnimatedColliderSwitch>();
                }


                // With HideSprite, every collected collider is switched off, and the last one
                // found enabled is kept in m_ItemVisualAnimationColliderEnabled.
                if (m_ItemVisualAnimationColliders != null && HideSprite)
                {
                    foreach (Collider2D col in m_ItemVisualAnimationColliders)
                    {
                        if (col.enabled)
                        {
                            m_ItemVisualAnimationColliderEnabled = col;
                            m_ItemVisualAnimationColliderEnabled.enabled = false;
                        }
                        col.enabled = false;
                    }
                }
                if (m_ItemVisualRuntimeAnimatedColliderSwitch != null)
                {
                    m_ItemVisualRuntimeAnimatedColliderSwitch.enabled = false;
                }

                if (RootGameobject != null)
                {
                    if (m_CorgiController && m_AIScript)
                    {
                        // Activate disables the components only when the AI permits it for this
                        // trigger; Pause pauses them unconditionally.
                        if (Type == CDralaviaAnimationStart.StartType.Activate && m_AIScript.IsAnimationStartLogicAllowed(this))
                        {
                            m_CorgiController.enabled = false;
                            m_AIScript.enabled = false;
                        }
                        else if (Type == CDralaviaAnimationStart.StartType.Pause)
                        {
                            m_CorgiController.ChangeActiveUpdate(false);
                            m_AIScript.ChangeActiveUpdate(false);
                        }
                    }
                }

                if (m_AIScript)
                {
                    // Path movement is stopped for either Type whenever an AI walker exists, even
                    // when the controller is missing and the block above did nothing.
                    m_AIScript.SetPathmovement(false, true);
                }
            }
        }

        public virtual void OnTriggerEnter2D(Collider2D collider)
        {
            if (!this.WaitForEvent && !EndIdle)
            {
                return;
            }

            // Only colliders that carry a CharacterBehavior count, so other bodies entering the
            // trigger are ignored.
            if (collider.GetComponent<CharacterBehavior>() == null)
            {
                return;
            }
            if (WaitForSeasonChange)
            {
                // The trigger is stored and the method returns before anything is woken; Update
                // calls this method again later.
                m_RequestStartCollider = collider;
                return;
            }

            if (WaitForSpecialSeason != CDralaviaSeasonManager.Season.NONE && CDralaviaSeasonManager.Instance.IsCurrentSeason(WaitForSpecialSeason) == false)
            {
                return;
            }

            if (WaitForEvent)
            {
                if (HideSprite || PauseAnimator)
                {
                    if (ItemAnimator != null)
                    {
                        ItemAnimator.enabled = true;
                        if (ItemAnimator.HasParameter("Spawned"))
                        {
                            ItemAnimator.SetBool("Spawned", true);
                        }
                    }
                }

                if (HideSprite && ItemSpriteRenderer != null)
                {
                    ItemSpriteRenderer.enabled = true;
                }

                if (m_ItemVisualRuntimeAnimatedColliderSwitch != null)
                {
                    m_ItemVisualRuntimeAnimatedColliderSwitch.enabled = true;
                }

                // Mirrors the Type handling of SetAnimationSettings: Activate re-enables the
                // components, and Pause resumes their update.
                if (Type == CDralaviaAnimationStart.StartType.Activate)
                {
                    if (m_CorgiController != null)
                    {
                        m_CorgiController.enabled = true;
                    }
                    if (m_AIScript != null)
                    {
                        m_AIScript.enabled = true;
                    }
                    if (RootGameobject != null && RootGameobject.GetComponent<CDralaviaEnemyVineman>() != null)
                    {
                        CAudioManager.Instance.PlayAndFadeIn("sfx_eny_vineman_00", PlayType.Sfx);
                    }
                }
                else if (Type == CDralaviaAnimationStart.StartType.Pause)
                {
                    if (m_CorgiController != null)
                    {
                        m_CorgiController.ChangeActiveUpdate(true);
                    }
                    if (m_AIScript != null)
                    {
                        m_AIScript.ChangeActiveUpdate(true);
                    }
                }

                if (m_AIScript)
                {
                    m_AIScript.SetPathmovement(true, true);
                }

                WaitForEvent = false;
            }

            if (EndIdle && m_AIScript != null)
            {
                m_AIScript.DeactivateIdleMode();
            }

            m_Triggered = true;

            // Switching off this GameObject ends further trigger and Update calls, so the wake-up
            // happens once per activation.
            gameObject.SetActive(false);
        }

        protected void Update()
        {
            // Checked each frame only while a trigger is pending. WaitForSeasonChange is cleared
            // before the replay, so OnTriggerEnter2D does not store the collider again and instead
            // runs through to the wake-up.
            if (WaitForSeasonChange && m_RequestStartCollider != null)
            {
                if (CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Instance.SeasonB))
                {
                    WaitForSeasonChange = false;
                    OnTriggerEnter2D(m_RequestStartCollider);
                }
            }
        }

        public CDralaviaObjectState CaptureState()
        {
            // Only the triggered and waiting flags are saved; WaitForSeasonChange and the pending
            // collider are not.
            return new CDralaviaSerializedAnimationStart() { Triggered = m_Triggered, WaitForEvent = this.WaitForEvent };
        }
        public void ResetToState(CDralaviaObjectState State)
        {
            // A state of another CDralaviaObjectState type makes this cast throw
            // InvalidCastException.
            CDralaviaSerializedAnimationStart temp = ((CDralaviaSerializedAnimationStart)State);
            m_Triggered = temp.Triggered;
            this.WaitForEvent = temp.WaitForEvent;
            // A triggered object stays inactive and an untriggered one is reactivated.
            // SetAnimationSettings then hides and pauses again only if the restored WaitForEvent
            // is true, so Triggered=false with WaitForEvent=true puts the object back into its
            // dormant state.
            gameObject.SetActive(!m_Triggered);
            SetAnimationSettings();
        }


    }
}
