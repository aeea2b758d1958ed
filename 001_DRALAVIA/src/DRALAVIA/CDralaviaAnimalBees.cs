/*
 * Bee swarm built on the attack-flight AI that always homes. Each frame it pushes itself
 * vertically toward the player, and it deactivates itself on touching the player.
 */
using UnityEngine;
using FullSerializer;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;


namespace DRALAVIA
{
	[System.Serializable]
	public class CDralaviaAnimalBees : CDralaviaAIAttackFlight 
	{
		protected Transform	m_Player;

		public override bool CanHoming()
		{
			return true;
		}

		/// <summary>
		/// Initialization
		/// </summary>
		protected override void Awake () 
		{
			// Serialization is switched off before base Awake runs.
			DoSerialize = false;
			base.Awake();
		}

		protected  void OnDisable()
		{
		}

		public  void OnSeaonChange(bool _seasonChange)
		{
		}

		protected override void Start()
		{
			base.Start();
			m_Player = CDralaviaGameManager.GetInstance().Player.transform;

			_controller.ActiceRaycast = false;
			CDralaviaSeasonManager.Instance.AddListener(OnSeaonChange);
		}

		protected override void SetConfigData()
		{
			Speed = 2.0f;
		}
	
		protected override void Update()
		{
			base.Update();

			if (m_Homing)
			{
				// Vertical force is the y of the unit vector to the player times Speed times 0.3;
				// with the player straight above and Speed 2 this gives 0.6.
				_controller.SetVerticalForce(CalcPlayerDirection().y * Speed  * 0.3f);
			}
		}

		protected  Vector2 CalcPlayerDirection()
		{		
			Vector2 direction = (m_Player.transform.position - transform.position).normalized;
			return direction;
		}

		protected  override void ChangeDirection()
		{
			if (m_Homing)
			{
				return;
			}

			// Forcing the flip skips any turn animation, and no flip happens while homing.
			ChangeDirection (true);
		}

		public void OnTriggerEnter2D(Collider2D collider)
		{
			CharacterBehavior characterBehavior = collider.GetComponent<CharacterBehavior>();
			if (characterBehavior == null)
			{
				// not a character
				return;
			}

			if (collider.tag != "Player")
			{
				return ;	
			}

			// Deactivating frees this swarm's slot in the hive pool.
			gameObject.SetActive(false);
		}

		protected override void Attack(Vector2 _target, Vector2 _start)
		{
			base.Attack (_target,_start);
			CAudioManager.Instance.PlayAndFadeIn ("sfx_animal_wasp_fly_00");
		}
	}
}
