/*
 * Configures a treadmill surface. Awake points the child SurfaceModifier's horizontal force in the
 * direction DirectionRight asks for and turns every child BoxCollider2D into a trigger. A season
 * listener turns the force off in season B and puts it back when the season changes away from B.
 */
using System;

using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using Com.LuisPedroFonseca.ProCamera2D;
using UniRx;

namespace DRALAVIA
{
	[System.Serializable]
	public class CDralaviaItemTreadmill : MonoBehaviour
	{
        private SurfaceModifier modifier;
        public bool DirectionRight = true;
        private Vector2 modifierForce;
        protected void Awake()
        {
            modifier = GetComponentInChildren<SurfaceModifier>();
            // Only the sign is flipped and the magnitude is kept: a force x of 5 with
            // DirectionRight false becomes -5. A force of 0 is left as it is.
            if (!DirectionRight && modifier.AddedForce.x > 0 || DirectionRight && modifier.AddedForce.x < 0)
            {
                modifier.AddedForce.x = modifier.AddedForce.x * -1;
            }
            BoxCollider2D[] colliders = GetComponentsInChildren<BoxCollider2D>();
            if (colliders != null)
            {
                foreach (BoxCollider2D collider in colliders)
                {
                    collider.isTrigger = true;
                }
            }
        }

        protected void Start()
        {
            // Subscribing here rather than in Awake means the season manager must exist by Start;
            // OnDestroy removes the listener again.
            CDralaviaSeasonManager.Instance.AddListener(OnSeaonChange);

        }

        protected void OnDestroy()
        {
            if (CDralaviaSeasonManager.Instance != null)
            {
                CDralaviaSeasonManager.Instance.RemoveListener(OnSeaonChange);
            }
        }
        public void OnSeaonChange(bool _seasonChangeToB)
        {
            if (_seasonChangeToB)
            {
                // The current force is saved before it is zeroed so that the other branch can
                // restore it.
                modifierForce = modifier.AddedForce;
                modifier.AddedForce = Vector2.zero;
            }
            else
            {
                modifier.AddedForce = modifierForce;
            }
        }
    }
}
