/*
 * Base class for collectible pickups. On contact with any CharacterBehavior it runs the
 * DoPickupLogic hook that subclasses override, spawns an optional effect, deactivates itself and
 * records that it was triggered for the level's save state. It also gives subclasses helpers to
 * check whether the pickup is within the camera's player scope and to switch its animator, sprite
 * and collider together.
 */
using UnityEngine;
using UnityEngine.UI;

using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

namespace DRALAVIA
{
	public class CDralaviaSerializedPickup : CDralaviaObjectState
	{
		public bool Triggered;
	}

	public class CDralaviaPickup : MonoBehaviour, IStateSerializer
	{
		public GameObject Effect;
		public bool m_doSerialize = true;
		protected bool m_Triggered;
		protected Animator m_animator;
		protected SpriteRenderer m_sprite;
		protected Collider2D m_collider;
		protected Transform hh;
		protected bool m_playerFound = false;


		public bool IsDynamicallySpawned;

		#region Unity		
		protected virtual void Awake()
		{
			// Dynamically spawned pickups are left out of the level state, so their triggered flag
			// is never captured or restored.
			if (!IsDynamicallySpawned)
			{
				Singleton<CDralaviaLevelState>.Instance.RegisterSerializer(this);
			}
		}
		protected virtual void Start()
		{
			// Stores the player's transform in hh. Subclasses check m_playerFound before they show
			// the pickup.
			CDralaviaCharacterBehavior _player = GameObject.FindObjectOfType<CDralaviaCharacterBehavior>();
			if (_player)
			{
				hh = _player.transform;
				m_playerFound = true;
			}
			else
			{
				m_playerFound = false;
				CDralaviaDebug.LogWarning( "Pickup didn't find the player!");
			}
		}


		public virtual void OnTriggerEnter2D(Collider2D collider)
		{

			CharacterBehavior player = collider.GetComponent<CharacterBehavior>();

			if (player == null)
			{
				return;
			}

			DoPickupLogic();
			if (Effect != null)
			{
				Instantiate(Effect, transform.position, transform.rotation);
			}

			m_Triggered = true;
			gameObject.SetActive(false);
		}
		#endregion

		#region Functionality
		protected virtual void DoPickupLogic()
		{
		}
		#endregion

		#region Logic
		public CDralaviaObjectState CaptureState()
		{
			return new CDralaviaSerializedPickup
			{
				Triggered = m_Triggered
			};
		}
		public void ResetToState(CDralaviaObjectState State)
		{
			// When m_doSerialize is false the restore is skipped and the object keeps its current
			// state, although CaptureState still records the flag.
			if (m_doSerialize)
			{
				CDralaviaSerializedPickup SerializedPickupable = (CDralaviaSerializedPickup)State;

				m_Triggered = SerializedPickupable.Triggered;
				if(gameObject == null)
				{
					CDralaviaDebug.LogError( "ResetToState: gameobject invalid! ObjType: " + SerializedPickupable.GetType());
					return;
				}
				gameObject.SetActive(!m_Triggered);
			}
		}
		#endregion

		#region Helperfunctions
		protected bool PlayerInRange()
		{
			// Wait until camera is initialized
			if ( !CDralaviaCameraManager.Instance || !CDralaviaCameraManager.Instance.CameraStart )
				return false;

			// Camera-Check.
			if (CGenerals.IsOutOfHorizontalPlayerScope(CDralaviaCameraManager.Instance.CameraStart.transform, transform, new Vector3(0, 0, 0)) == false &&
				CGenerals.IsOutOfVerticalPlayerScope(CDralaviaCameraManager.Instance.CameraStart.transform, transform, new Vector3(0, 0, 0)) == false)
			{
				return true;
			}

			return false;
		}

		/// <summary>
		/// Each part is toggled only if a subclass has assigned it. This class itself never assigns
		/// any of the three.
		/// </summary>
		protected void SetActive(bool _active)
		{
			if (m_animator)
			{
				m_animator.enabled = _active;
			}
			if (m_sprite)
			{
				m_sprite.enabled = _active;
			}
			if (m_collider)
			{
				m_collider.enabled = _active;
			}
		}
		#endregion
	}
}
