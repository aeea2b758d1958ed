/*
 * A magic seed pickup whose state can be saved and restored. It asks the game manager whether its
 * ID is already collected and hides itself if so. It registers with the level state so its
 * collected flag and collider state can be captured and restored. Its trigger collider starts
 * disabled and is only switched on through ActivateSeedCollider. When the player touches it, the
 * seed is added, an effect is spawned and the object hides.
 */
using UnityEngine;

using MoreMountains.Tools;

namespace DRALAVIA
{
	public class CDralaviaSerializedMagicSeed : CDralaviaObjectState
	{
		public bool Collected;
		public bool ColliderEnabled;
	}

	public class CDralaviaMagicseed : MonoBehaviour, IStateSerializer
	{
		public GameObject Effect;
		public Vector2 EffectOffsetAdditional;

		[Header("Seed - ID ( 1 - 5)")]
		public int m_seedID = -1;

		protected Vector2 m_EffectOffset;
		private bool m_Collected;
		private Collider2D m_SeedCollider;



		private void Awake()
		{
			m_Collected = CDralaviaGameManager.GetInstance().IsSeedCollected(m_seedID);
			Singleton<CDralaviaLevelState>.Instance.RegisterSerializer(this);
		}

		protected void Start()
		{
			m_Collected = CDralaviaGameManager.GetInstance().IsSeedCollected(m_seedID);

			gameObject.SetActive(!m_Collected);
		}
		private void OnEnable()
		{
			// Awake has already read m_Collected, so a collected seed deactivates itself as soon
			// as it is enabled.
			gameObject.SetActive(!m_Collected);
			m_SeedCollider = GetComponent<Collider2D>();
			m_SeedCollider.enabled = false;
			m_EffectOffset = m_SeedCollider.offset;
			m_EffectOffset += EffectOffsetAdditional;
			// Flipped seeds get a larger downward shift. An offset of (0, 0.5) with no extra
			// offset becomes (0, 0.43) normally and (0, 0.2) when flipped.
			if (transform.localScale.y < 0 || GetComponent<SpriteRenderer>().flipY)
			{
				m_EffectOffset.y -= 0.3f;
			}
			else
			{
				m_EffectOffset.y -= 0.07f;
			}
		}


		public virtual void OnTriggerEnter2D(Collider2D collider)
		{
			if (!m_Collected)
			{
				MoreMountains.CorgiEngine.CharacterBehavior player = collider.GetComponent<MoreMountains.CorgiEngine.CharacterBehavior>();

				if (player == null)
				{
					return;
				}
				CAudioManager.Instance.PlayAndFadeIn("sfx_ui_pickup_seed_00");

				CDralaviaGameManager.GetInstance().AddMagicSeed(m_seedID);
				if (Effect != null)
				{
					Instantiate(Effect, transform.position + (Vector3)m_EffectOffset, transform.rotation);
				}

				gameObject.SetActive(false);
				m_SeedCollider.enabled = false;
				m_Collected = true;
			}
		}
		public void ActivateSeedCollider()
		{
			if (!m_Collected)
			{
				m_SeedCollider.enabled = true;
			}
		}


	    public CDralaviaObjectState CaptureState()
	    {
			return new CDralaviaSerializedMagicSeed
	        {
				Collected = m_Collected,
				ColliderEnabled = m_SeedCollider.enabled
	        };
		}
		public void ResetToState(CDralaviaObjectState State)
		{
			CDralaviaSerializedMagicSeed SerializedSeed = State as CDralaviaSerializedMagicSeed;
	        // Restoring can only un-collect a seed. A snapshot never hides a seed that is
	        // currently uncollected.
	        if(m_Collected && !SerializedSeed.Collected)
	        {
		        m_Collected = SerializedSeed.Collected;
		        gameObject.SetActive(!m_Collected);
		        m_SeedCollider.enabled = SerializedSeed.ColliderEnabled;
	    	}
  		}
	}
}
