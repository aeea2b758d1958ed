/*
 * Checkpoint subclasses: the base adds an animator reference, and the shooter version activates
 * when damaged by an instigator on layer 16.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace DRALAVIA
{
    public class CDralaviaCheckPoint : CheckPoint
    {
        public Animator CheckpointAnimator;
    }

    /**
     * \class CDralaviaCheckPointShooter
     * \brief Shootable checkpoint, extracted from @ref CDralaviaCheckPoint.
     */
    public class CDralaviaCheckPointShooter : CDralaviaCheckPoint, CanTakeDamage
    {
        public Animator BubbleAnimator;

        public virtual void TakeDamage(int damage, GameObject instigator, DamageType _damageType)
        {
            // Only the first qualifying hit acts, since Activated is set right after; the damage
            // amount and type are ignored.
            if (instigator.layer == 16 && !Activated)
            {
                Singleton<CDralaviaLevelState>.Instance.CaptureCurrentState();
                Activated = true;

                if (CheckpointAnimator)
                {
                    CheckpointAnimator.SetTrigger(CDralaviaAnimationStrings.ActivateHash);
                }

                if (BubbleAnimator)
                {
                    BubbleAnimator.SetTrigger(CDralaviaAnimationStrings.BurstHash);
                    CAutoDestruct AutoDestr = BubbleAnimator.gameObject.AddComponent<CAutoDestruct>();
                    AutoDestr.DestructType = CAutoDestruct.EDestructType.EDDT_Animation;
                    // The sound plays only when a bubble animator is assigned, after the bubble
                    // gets an auto-destruct in animation mode.
                    CAudioManager.Instance.PlayAndFadeIn("sfx_ui_checkpoint_00");
                }
            }
        }
    }
}
