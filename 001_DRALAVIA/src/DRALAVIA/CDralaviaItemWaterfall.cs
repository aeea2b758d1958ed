/*
 * A damage-dealing waterfall whose collider is off while season B is active and on otherwise. It
 * listens for season changes from Start until it is destroyed.
 */
using UnityEngine;
using MoreMountains.Tools;
using Com.LuisPedroFonseca.ProCamera2D;

namespace DRALAVIA
{
	public class CDralaviaItemWaterfall : CDralaviaGiveDamage
	{
        private Collider2D m_Collider;
        protected override void Awake()
        {
            base.Awake();
            // GetComponentInChildren checks this object before its children, so the first
            // Collider2D found there is the one that gets toggled.
            m_Collider = GetComponentInChildren<Collider2D>();
        }
        protected void Start()
        {
            CDralaviaSeasonManager.Instance.AddListener(OnSeaonChange);

        }

        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        protected void OnDestroy()
        {
            if (CDralaviaSeasonManager.Instance != null)
            {
                CDralaviaSeasonManager.Instance.RemoveListener(OnSeaonChange);
            }
        }
        public void OnSeaonChange(bool _seasonChangeToB)
        {
            m_Collider.enabled = !_seasonChangeToB;
        }
    }
}
