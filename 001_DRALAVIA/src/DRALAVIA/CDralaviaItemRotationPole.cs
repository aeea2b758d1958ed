/*
 * Drives two season blade animators. While the season is B, both are held frozen at one stored
 * phase; when the season leaves B, the A animator resumes from that phase. The season listener is
 * added in Start and removed on destroy.
 */
using UnityEngine;

namespace DRALAVIA {
	[System.Serializable]
    public class CDralaviaItemRotationPole : MonoBehaviour
    {
		public GameObject BladeSeasonA;
		public GameObject BladeSeasonB;

		private Animator m_AnimatorSeasonA;
		private Animator m_AnimatorSeasonB;
		private float m_AnimatorSeasonBTime;

        protected virtual void Awake()
        {
			m_AnimatorSeasonA = BladeSeasonA.GetComponent<Animator>();
			m_AnimatorSeasonB = BladeSeasonB.GetComponent<Animator>();
        }

        protected virtual void Start() {
            CDralaviaSeasonManager.Instance.AddListener(OnSeaonChange);
		}

		protected void OnDestroy() {
            if (CDralaviaSeasonManager.Instance != null) {
                CDralaviaSeasonManager.Instance.RemoveListener(OnSeaonChange);
			}
		}

        public void OnSeaonChange(bool _seasonChangeToB) {
			if (_seasonChangeToB) {
				AnimatorStateInfo stateInfo = m_AnimatorSeasonB.GetCurrentAnimatorStateInfo (0);
				// Keeps only the phase within the current loop; for example, a normalizedTime of
				// 3.25 gives 0.25.
				m_AnimatorSeasonBTime = stateInfo.normalizedTime % 1f;

			} else {
				m_AnimatorSeasonA.Play (0, 0, m_AnimatorSeasonBTime);
			}
        }

		// Update is called once per frame
		protected void Update ()
		{
			// Replaying both animators at the stored phase every frame holds them still for the
			// whole of season B.
			if (CDralaviaSeasonManager.Instance.IsCurrentSeason(CDralaviaSeasonManager.Instance.SeasonB)) {
				m_AnimatorSeasonB.Play (0, 0, m_AnimatorSeasonBTime);
				m_AnimatorSeasonA.Play (0, 0, m_AnimatorSeasonBTime);
			}
		}
    }
}
