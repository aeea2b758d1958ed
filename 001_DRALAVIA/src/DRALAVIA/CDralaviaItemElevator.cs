/*
 * Stops the object's path movement while the season is B and restarts it otherwise, by listening
 * to the season manager's change events from Start until the object is destroyed.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

namespace DRALAVIA
{
	public class CDralaviaItemElevator : MonoBehaviour {
        private CDralaviaPathMovement m_PathMovement;

        void Awake()
        {
            m_PathMovement = GetComponent<CDralaviaPathMovement>();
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
            // True means the change is to season B, so movement stops; false turns it back on.
            m_PathMovement.enabled = !_seasonChangeToB;
        }

	}
}
