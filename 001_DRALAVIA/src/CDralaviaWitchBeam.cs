/*
 * Drives one witch beam after StartBeam or StartToWayBeam arms it. Update counts elapsed time and
 * holds the beam until its wait ends. It then starts the looping sound once and, on each frame
 * after that, calls Move or ToWayMove. Both movers push the transform toward fixed world
 * coordinates and switch on the child whose index is the rounded distance travelled in local
 * units, so segments appear one by one. On arrival they destroy the parent object. In two-way mode
 * the beam first runs vertically and then, after a further delay, slides sideways.
 */
using MoreMountains.CorgiEngine;
using PRG_Common;
using PRG_CommonUnity;
using UnityEngine;

public class CDralaviaWitchBeam : MonoBehaviour
{
	public CDralaviaWitchBeam.Direction m_direction;
	public GameObject m_effect;

	private float m_waitBeforStart;

	private float m_effectWait;

	private bool m_start;

	private float m_speed;

	private float m_waitTime;

	private bool m_toWayMove;

	private float m_horiSpeed;

	private bool m_moveLeft;

	private float m_horiDelay;

	private bool m_soundPlay;

	/// <summary>
	/// 0 is the first leg and 1 is the sideways leg of a two-way beam. Update uses it to pick which
	/// wait applies.
	/// </summary>
	private int m_moveState = 0;

	private void Start()
	{
		this.m_soundPlay = false;
	}

	private void Update()
	{
		if (!this.m_start)
		{
			return;
		}
		this.m_waitTime += Time.deltaTime;
		if (this.m_moveState == 0)
		{
			// For VerticalUp the effect is switched on only during the first third of the wait.
			// With a 1.5 s wait, it turns on only while the timer is under 0.5 s.
			if (this.m_effectWait > this.m_waitTime && this.m_waitBeforStart > this.m_waitTime && this.m_effect && this.m_direction == CDralaviaWitchBeam.Direction.VerticalUp)
			{
				this.m_effect.SetActive(true);
			}
			// VerticalDown shows the effect only after its local y drops below -6.3.
			if (this.m_effect && this.m_direction == CDralaviaWitchBeam.Direction.VerticalDown && base.transform.localPosition.y < -6.3f)
			{
				this.m_effect.SetActive(true);
			}
			if (this.m_waitBeforStart > this.m_waitTime)
			{
				return;
			}
		}
		else if (this.m_waitTime < this.m_horiDelay)
		{
			// In state 1 the timer was reset when the first leg ended, so the beam holds still for
			// m_horiDelay seconds after reaching y 0.5.
			return;
		}
		// m_soundPlay is cleared only in Start, so re-arming the same beam does not replay the
		// loop.
		if (!this.m_soundPlay)
		{
			this.m_soundPlay = true;
			CAudioManager.Instance.PlayAndFadeIn("sfx_boss_witch_energy_beam_00", PlayType.Loop);
		}
		if (!this.m_toWayMove)
		{
			this.Move();
		}
		else
		{
			this.ToWayMove();
		}
	}

	private void Move()
	{
		float num = this.m_speed * Time.deltaTime;
		Vector3 position = base.transform.position;
		Vector3 a = Vector3.zero;
		if (this.m_direction == CDralaviaWitchBeam.Direction.Horizontal)
		{
			// Only one axis is replaced: Horizontal runs to world x -11, VerticalDown to y -7 and
			// VerticalUp to y 21, and the other axes keep their current values.
			position.x = -11f;
		}
		else if (this.m_direction == CDralaviaWitchBeam.Direction.VerticalDown)
		{
			position.y = -7f;
		}
		else
		{
			position.y = 21f;
		}
		InputManager.Instance.StartVibra(0.4f);
		a = Vector3.MoveTowards(base.transform.position, position, num);
		base.transform.position = a;
		// For example, a local y of -3.4 rounds to -3 and becomes index 3. Children are never
		// switched off here, so the beam only grows.
		int value = (this.m_direction != CDralaviaWitchBeam.Direction.Horizontal) ? Mathf.RoundToInt(base.transform.localPosition.y) : Mathf.RoundToInt(base.transform.localPosition.x);
		if (value < 0)
		{
			value *= -1;
		}
		if (value >= 0 && value < base.transform.childCount)
		{
			base.transform.GetChild(value).gameObject.SetActive(true);
		}
		// The effect is hidden only once the index is strictly greater than the child count.
		if (value > base.transform.childCount && this.m_effect && this.m_direction == CDralaviaWitchBeam.Direction.VerticalUp)
		{
			this.m_effect.SetActive(false);
		}
		if (Vector3.Distance(base.transform.position, position) <= 0.1f)
		{
			this.m_start = false;
			// Destroying the parent removes the whole beam hierarchy, which triggers OnDestroy to
			// stop the sound and vibration.
			UnityEngine.Object.Destroy(base.transform.parent.gameObject);
		}
	}

	private void ToWayMove()
	{
		float num = 0f;
		Vector3 a = Vector3.zero;
		Vector3 position = base.transform.position;
		// The first leg moves at m_speed to y 0.5 and keeps x. The second leg moves at m_horiSpeed
		// to y -6.5, with x at 0 or 6 depending on m_moveLeft.
		if (this.m_moveState == 0)
		{
			num = this.m_speed * Time.deltaTime;
			position.y = 0.5f;
		}
		else
		{
			num = this.m_horiSpeed * Time.deltaTime;
			position.y = -6.5f;
			if (this.m_moveLeft)
			{
				position.x = 0f;
			}
			else
			{
				position.x = 6f;
			}
		}
		a = Vector3.MoveTowards(base.transform.position, position, num);
		base.transform.position = a;
		if (this.m_moveState == 1 && this.m_effect)
		{
			// During the sideways leg the effect follows the beam's x and keeps its own y and z.
			a = this.m_effect.transform.position;
			a.x = base.transform.position.x;
			this.m_effect.transform.position = a;
		}
		int value = (this.m_direction != CDralaviaWitchBeam.Direction.Horizontal) ? Mathf.RoundToInt(base.transform.localPosition.y) : Mathf.RoundToInt(base.transform.localPosition.x);
		if (value < 0)
		{
			value *= -1;
		}
		if (value >= 0 && value < base.transform.childCount)
		{
			base.transform.GetChild(value).gameObject.SetActive(true);
		}
		if (value > base.transform.childCount && this.m_effect && this.m_direction == CDralaviaWitchBeam.Direction.VerticalUp)
		{
			this.m_effect.SetActive(false);
		}
		if (Vector3.Distance(base.transform.position, position) <= 0.1f)
		{
			if (this.m_moveState >= 1)
			{
				this.m_start = false;
				UnityEngine.Object.Destroy(base.transform.parent.gameObject);
			}
			else
			{
				this.m_moveState = 1;
				// Resetting the timer makes Update's m_horiDelay check count from this moment.
				this.m_waitTime = 0f;
			}
		}
	}

	public void StartBeam(float _beamSpeed, float _waitBeforSpawn = 0f)
	{
		this.m_speed = _beamSpeed;
		this.m_waitTime = 0f;
		this.m_waitBeforStart = _waitBeforSpawn;
		// StartToWayBeam never sets this field, so a two-way beam keeps whatever StartBeam last
		// stored, which is 0 if StartBeam was never called.
		this.m_effectWait = _waitBeforSpawn / 3f;
		this.m_start = true;
		this.m_toWayMove = false;
		this.m_moveState = 0;
	}

	public void StartToWayBeam(float _beamSpeed, float _waitBeforSpawn, bool _moveLeft, float _horiSpeed, float _horiDelay)
	{
		this.m_speed = _beamSpeed;
		this.m_horiSpeed = _horiSpeed;
		this.m_waitTime = 0f;
		this.m_waitBeforStart = _waitBeforSpawn;
		this.m_start = true;
		this.m_toWayMove = true;
		this.m_moveLeft = _moveLeft;
		this.m_moveState = 0;
		this.m_horiDelay = _horiDelay;
	}

	/// <summary>
	/// Halts movement and sound, but leaves the object alive and the vibration running until
	/// OnDestroy.
	/// </summary>
	public void StopBeam()
	{
		CAudioManager.Instance.Stop("sfx_boss_witch_energy_beam_00");
		this.m_start = false;
	}

	private void OnDestroy()
	{
		// Unity's bool conversion is false for a destroyed object, so the call is skipped when the
		// manager is already gone.
		if ((bool)InputManager.Instance)
		{
			InputManager.Instance.StopVibra();
		}
		if (CAudioManager.Instance != null)
		{
			CAudioManager.Instance.Stop("sfx_boss_witch_energy_beam_00");
		}
	}

	public enum Direction
	{
		Horizontal,
		VerticalUp,
		VerticalDown
	}
}
