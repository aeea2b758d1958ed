/*
 * Owns one CrowA instance that starts at the nest as an idle, Nut-carrying flying crow. Awake
 * creates it and registers the nest with the level state. ResetToState destroys the crow and
 * creates a new one, so the nest, not the crow, decides what is restored. The captured state
 * always reports the crow as alive, and the crow is destroyed together with the nest.
 */
using UnityEngine;

namespace DRALAVIA
{
	/// <summary>
	/// Spawns a crow that flies from the nest into the air and attacks
	/// </summary>
	[System.Serializable]
	public class CDralaviaEnemyCrowNest : MonoBehaviour, IStateSerializer
    {
		public GameObject Crow;
		public Vector2 CrowPositionOffset;
		public float KamikazeDistance;

		/// <summary>
		/// The crow this nest created; it is replaced on every reset.
		/// </summary>
		private CDralaviaEnemyCrowA m_crowInstance;
		private Transform m_LevelEnemies = null;

		public CDralaviaEnemyCrowNest() { }

		public void Awake()
		{
			InitCrow();
			MoreMountains.Tools.Singleton<CDralaviaLevelState>.Instance.RegisterSerializer(this);
		}

        public void OnDestroy()
		{
			if (m_crowInstance != null && m_crowInstance.gameObject != null)
		        Destroy(m_crowInstance.gameObject);
        }

        private void InitCrow()
		{
			if (Crow != null)
			{
				bool oldState = Crow.activeSelf;
				Crow.SetActive(false);

                m_LevelEnemies = CGenerals.GetEnemiesParent(gameObject);
                GameObject crow;
                if (m_LevelEnemies)
                    crow = Instantiate(Crow as GameObject, transform.position + (Vector3)CrowPositionOffset, transform.rotation, m_LevelEnemies);
                else
                {
                    // Without an enemies parent, the crow is placed under the nest and then
                    // detached, so it does not move with the nest.
                    crow = Instantiate(Crow as GameObject, transform.position + (Vector3)CrowPositionOffset, transform.rotation, transform);
                    crow.transform.SetParent(null);
                }

                m_crowInstance = crow.GetComponent<CDralaviaEnemyCrowA>();
				if (m_crowInstance != null)
				{
					// The crow is not serialized itself; the nest rebuilds it on reset.
					m_crowInstance.DoSerialize = false;
					m_crowInstance.Type = CDralaviaEnemyCrow.CrowType.Fly;
					m_crowInstance.BombType = CDralaviaEnemyCrow.CrowBombType.Nut;
					m_crowInstance.IdleMode = true;
					m_crowInstance.DoSpawn = true;

					// A zero or negative value keeps the prefab's own distance.
					if (KamikazeDistance > 0)
						m_crowInstance.KamikazeDistance = KamikazeDistance;

					CDralaviaAnimationStart animationStart = m_crowInstance.GetComponentInChildren<CDralaviaAnimationStart>();
					// The crow's start animation object is disabled before the crow is activated.
					if (animationStart != null)
						animationStart.gameObject.SetActive(false);

					m_crowInstance.gameObject.SetActive(true);
				}

				Crow.SetActive(oldState);
			}
		}

		public CDralaviaObjectState CaptureState()
		{
            var state = new CSerializedIASAI();
            state.Died = false;
			return state;
		}

		public void ResetToState(CDralaviaObjectState State)
		{
            try
            {
                // The old crow is destroyed first, so a reset never leaves two crows.
                if (m_crowInstance)
                    Destroy(m_crowInstance.gameObject);

                InitCrow();
			}
			catch (System.Exception ex)
            {
                CDralaviaDebug.LogError("ResetToState: " + ex.Message);
			}
		}
	}
}
