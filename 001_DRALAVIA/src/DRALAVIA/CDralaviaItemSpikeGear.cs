/*
 * Caches its child collider and registers an empty season change handler with the season manager,
 * then removes it on destroy if the manager still exists.
 */
using UnityEngine;

namespace DRALAVIA {
	public class CDralaviaItemSpikeGear : MonoBehaviour {
		private Collider2D m_Collider;

		void Awake()
		{
			m_Collider = GetComponentInChildren<Collider2D>();
		}

		protected void Start() {
			CDralaviaSeasonManager.Instance.AddListener(OnSeaonChange);
		}

		protected void OnDestroy() {
			if (CDralaviaSeasonManager.Instance != null) {
				CDralaviaSeasonManager.Instance.RemoveListener(OnSeaonChange);
			}
		}

		public void OnSeaonChange(bool _seasonChangeToB) {
		}
	}
}
