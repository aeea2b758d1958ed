/*
 * Moves a boomerang outward, then along an elliptical arc, then back to its owner. Start fixes the
 * origin, less Offset, and sets the ellipse factors. Update enters the return phase past
 * forwardDistance, turns along the ellipse while beyond returnDistance, then steers toward the
 * player. Touching the owner counts only on the way back and refunds mana, and DestroyProjectile
 * and OnDestroy both report the boomerang to the bow's SubProjectile.
 */
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;

namespace DRALAVIA
{
	public class CDralaviaProjectileBoomerang: SimpleProjectile
	{
		public float forwardDistance;
		public float returnDistance;

		Vector3 beginPoint;
		Vector2 beginDirection;

		float angle = 0.0f;

		public float factorA;
		public float factorB;

		public Vector2 Offset = Vector2.zero;
		
		[HideInInspector]
		public bool IsSpecial = false;

		bool m_returnActive = false;
		bool m_circleFinished = false;

		private CDralaviaCharacterBehavior m_player;
		private CDralaviaCharacterShoot    m_ShootScript;

		public bool ReturnActive
		{
			get { return m_returnActive; }
		}

		#region MonoBehaviour

		protected void Start()
		{
			beginDirection = Direction;
			beginPoint = transform.position - new Vector3(Offset.x, Offset.y);

			// These replace any inspector values; a leftward shot mirrors the ellipse
			// horizontally, and IsSpecial mirrors it vertically.
			factorA = 0.8f;
			factorB = 0.4f;

			if (beginDirection.x < 0)
				factorA *= -1;

			if (IsSpecial)
				factorB *= -1;

			m_player = Owner.GetComponent<CDralaviaCharacterBehavior>();
			m_ShootScript = Owner.GetComponent<CDralaviaCharacterShoot>();
		}

		public override bool IsOnScreen()
		{
			return true;
		}

		protected void OnDestroy()
		{
			m_ShootScript.Weapon.SubProjectile(this);
		}

		protected override void Update()
		{
			if ((TimeToLive -= Time.deltaTime) <= 0)
			{
				DestroyProjectile();
				return;
			}

			if (m_player == null || m_player.transform == null)
			{
				DestroyProjectile();
				return;
			}

			if (!m_returnActive && Vector2.Distance(beginPoint, transform.position) > forwardDistance)
			{
				m_returnActive = true;
			}

			if (m_returnActive && !m_circleFinished && Vector2.Distance(beginPoint, transform.position) > returnDistance)
			{
				// The angle grows by 180 degrees per second; after 0.5 seconds it is 90, giving a
				// direction of (0, 0.4) with the default factorB.
				angle += 180 * Time.deltaTime;

				Vector2 direction = Vector2FromAngle(angle);
				Direction = direction;
			}
			else if (m_returnActive && !m_circleFinished)
			{
				m_circleFinished = true;
			}
			else if (m_returnActive && m_circleFinished)
			{
				Direction = Vector2.Lerp(Direction, (m_player.transform.position - transform.position).normalized, Time.deltaTime * 5f);
			}
			else if (m_returnActive && Vector2.Distance(beginPoint, transform.position) < 0.5f)
			{
				Destroy(gameObject);
			}

			// Direction isn't normalized, so the step shrinks with the ellipse vector's length,
			// and the absolute x of InitialVelocity adds to Speed whatever its sign.
			transform.Translate(Direction * (Mathf.Abs(InitialVelocity.x) + Speed) * Time.deltaTime, Space.World);
		}

		public Vector2 Vector2FromAngle(float a)
		{
			a *= Mathf.Deg2Rad;

			return new Vector2(factorA * Mathf.Cos(a), factorB * Mathf.Sin(a));
		}

		protected override void OnCollideOwner()
		{
			// Touching the owner on the outward flight is ignored.
			if (!m_returnActive)
				return;

			CDralaviaGameManager.GetInstance().RefundMana(CDralaviaBow.ArrowType.Boomerang);

			DestroyProjectile();
		}

		protected override void DestroyProjectile()
		{
			m_ShootScript.Weapon.SubProjectile(this);
			base.DestroyProjectile();
		}

		
		#endregion
	}
}
