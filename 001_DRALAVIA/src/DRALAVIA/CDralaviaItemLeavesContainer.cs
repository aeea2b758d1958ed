/*
 * Spawns clones of template leaves at a fixed interval under this container. Each clone gets a
 * bottom bound of the container's original y plus EndPoint.y and a season-based logic state. With
 * Preinit set, Start fills the fall path with staggered leaves as if spawning had already been
 * running; otherwise it spawns one wave. Update then spawns a new wave every TimeBetweenSequence
 * seconds.
 */
using UnityEngine;
using System;
using MoreMountains.Tools;

namespace DRALAVIA {
	public class CDralaviaItemLeavesContainer : MonoBehaviour {
		public float TimeBetweenSequence = 10f;
		public bool Preinit = true;
		public bool CheckSeason = true;

		public GameObject LeafPrefab;

		public GameObject[] LeavesSequence;

        public Vector3 EndPoint;

        [ReadOnly]
		public Vector3 _OriginalTransformPosition;
        [ReadOnly]
		public bool _OriginalTransformPositionSet = false;
		protected bool _active = false;

		private DateTime m_lastInitTime;
		private System.Collections.Generic.List<CDralaviaItemLeaf> m_Leaves;
		
		private bool m_setFirstUpdate = false;

		public void Awake() {
			// The templates are hidden, so only clones made by InitLeaf are ever seen.
			if (LeavesSequence != null && LeavesSequence.Length > 0) {
				for (int i = 0; i < LeavesSequence.Length; i++) {
					LeavesSequence[i].SetActive(false);
				}
			}
		}

		protected virtual void Start() {
            _active = true;
			// Records the position if it was never set or if the container has moved since it was
			// stored; this position is the base for each leaf's bottom bound.
			if (!_OriginalTransformPositionSet || _OriginalTransformPosition != transform.position) {
				_OriginalTransformPositionSet = true;
				_OriginalTransformPosition = transform.position;
			}
			if (Preinit) {
				PreinitLeavesSequence ();
			} else {
				InitLeavesSequence();
			}
		}

		public void Update()
		{
			if(CDralaviaGameManager.GetInstance() && CDralaviaGameManager.GetInstance().Paused) { return; }

			// The first unpaused Update restarts the interval clock, replacing the time stamped in
			// Start.
			if(!m_setFirstUpdate) {
				m_lastInitTime = DateTime.Now;
				m_setFirstUpdate = true;
			}

			// Time is measured with the system clock, so time spent paused still counts toward the
			// interval.
			TimeSpan timeSpan = new TimeSpan(DateTime.Now.Ticks - m_lastInitTime.Ticks);
			if ((float)timeSpan.TotalSeconds >= TimeBetweenSequence) {
				InitLeavesSequence();
			}
		}

		private void PreinitLeavesSequence() {
			for (int i = 0; i < LeavesSequence.Length; i++) {
				// Example: EndPoint.y -20, local y 0 and YSpeed -0.5 give a 40 s drop. With a 10 s
				// interval that makes 4 leaves at offsets 0, -5, -10 and -15.
				float distance = EndPoint.y - LeavesSequence[i].transform.localPosition.y;
				float timeToDrop = distance / LeavesSequence[i].GetComponent<CDralaviaItemLeaf>().YSpeed;

				int preInitCount = (int)(timeToDrop / TimeBetweenSequence);

				float yOffset = TimeBetweenSequence * LeavesSequence[i].GetComponent<CDralaviaItemLeaf>().YSpeed;

				for(int j=0; j < preInitCount; j++) {
					InitLeaf(LeavesSequence[i], yOffset * j);
				}

			}
			m_lastInitTime = DateTime.Now;
		}

		private void InitLeavesSequence()
		{
            if (LeavesSequence != null && LeavesSequence.Length > 0)
            {
                for (int i = 0; i < LeavesSequence.Length; i++)
                {
                    InitLeaf(LeavesSequence[i], 0);
                }
            }
            m_lastInitTime = DateTime.Now;
        }

		private void InitLeaf(GameObject _LeafPrefab, float _yOffset) {
			GameObject Leaf = (GameObject)Instantiate(_LeafPrefab, _LeafPrefab.transform.position + new Vector3(0f, _yOffset, 0f), _LeafPrefab.transform.rotation);
			Leaf.transform.parent = transform;
			Leaf.SetActive(true);
			CDralaviaItemLeaf leafScript = Leaf.GetComponent<CDralaviaItemLeaf>();
			leafScript.SetYBound(_OriginalTransformPosition.y + EndPoint.y);

			// With CheckSeason set, leaves outside autumn are made inactive and autumn leaves keep
			// their own initial state. Without CheckSeason, leaves are always active.
			if(CheckSeason && !CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Season.Autumn)) {
				leafScript.SetLogicState(false);
			} else if(!CheckSeason) {
				leafScript.SetLogicState(true);
			}

		}
        
        protected virtual void OnDrawGizmos()
        {
            
        }
    }
}
