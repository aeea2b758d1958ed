/*
 * StartBeam flashes the beam and its burst, shows them steadily for 0.5 s, and then starts the
 * loop sound, vibration and sweep. Each frame the sweep rotates toward the stored target at a
 * fixed height of 5. It also raycasts along the beam's up axis and slides the burst to the hit x.
 * Once the burst comes within 0.5 of the target at y 1, DisableBeam flashes everything off and
 * destroys the parent.
 */
using System.Collections;
using MoreMountains.CorgiEngine;
using PRG_Common;
using PRG_CommonUnity;
using UnityEngine;

public class CDralaviaWitchStrongBeam : MonoBehaviour
{
	public Transform m_burst;
	public LayerMask m_layer;

	private Vector3 m_target;

	private bool m_play;

	private float m_speed = 1f;

	private float m_offSetX = 0.2f;

	private void Update()
	{
		if (!this.m_play)
		{
			return;
		}
		Vector3 target = this.m_target;
		target.y = 5f;
		Vector2 from = target - base.transform.position;
		// Atan2(-x, y) gives the angle measured from +y, so transform.up ends up pointing at the
		// target, and 57.29578 converts radians to degrees. A target straight to the right, (1,
		// 0), gives -90°, which turns up toward +x.
		float z = Mathf.Atan2(-from.x, from.y) * 57.29578f;
		Quaternion to = Quaternion.AngleAxis(z, Vector3.forward);
		base.transform.rotation = Quaternion.Lerp(base.transform.rotation, to, this.m_speed * Time.deltaTime);
		// The ray reaches 100 units and hits only layers in m_layer. With no hit, the burst stays
		// where it was.
		RaycastHit2D raycastHit2D = Physics2D.Raycast(base.transform.position, base.transform.up, 100f, this.m_layer);
		Vector3 zero = Vector3.zero;
		if (raycastHit2D)
		{
			zero = this.m_burst.position;
			// The burst is drawn m_offSetX left of the hit, and the offset is added back so the
			// arrival test uses the true hit x. The burst keeps its own y, so it must sit near y 1
			// to pass the test.
			zero.x = raycastHit2D.point.x - this.m_offSetX;
			this.m_burst.position = zero;
			zero.x += this.m_offSetX;
			target.y = 1f;
			if (Vector3.Distance(zero, target) < 0.5f)
			{
				this.m_play = false;
				base.StartCoroutine(this.DisableBeam());
			}
		}
	}

	private void OnDestroy()
	{
		if ((bool)InputManager.Instance)
		{
			InputManager.Instance.StopVibra();
		}
		CAudioManager.Instance.Stop("sfx_boss_witch_energy_beam_strong_00");
	}

	private IEnumerator DisableBeam()
	{
		int i = 0;
		while (i < 5)
		{
			// Five toggles is an odd count and would leave both objects inverted, so the lines
			// after the loop force them off.
			this.m_burst.gameObject.SetActive(!this.m_burst.gameObject.activeSelf);
			base.transform.GetChild(0).gameObject.SetActive(!base.transform.GetChild(0).gameObject.activeSelf);
			i++;
			yield return new WaitForSeconds(0.1f);
		}
		this.m_burst.gameObject.SetActive(false);
		base.transform.GetChild(0).gameObject.SetActive(false);
		this.m_play = false;
		UnityEngine.Object.Destroy(base.transform.parent.gameObject, 0.05f);
		yield break;
	}

	public void StartBeam(float _speed, Vector3 _targetPos)
	{
		this.m_speed = _speed;
		this.m_target = _targetPos;
		base.StartCoroutine(this.ShowBeam());
	}

	private IEnumerator ShowBeam()
	{
		int i = 0;
		// Ten toggles return both objects to their starting state, and the lines after the loop
		// then force them on.
		while (i < 10)
		{
			this.m_burst.gameObject.SetActive(!this.m_burst.gameObject.activeSelf);
			base.transform.GetChild(0).gameObject.SetActive(!base.transform.GetChild(0).gameObject.activeSelf);
			i++;
			yield return new WaitForSeconds(0.1f);
		}
		this.m_burst.gameObject.SetActive(true);
		base.transform.GetChild(0).gameObject.SetActive(true);
		yield return new WaitForSeconds(0.5f);
		this.m_play = true;
		CAudioManager.Instance.PlayAndFadeIn("sfx_boss_witch_energy_beam_strong_00", PlayType.Loop);
		if ((bool)InputManager.Instance)
		{
			InputManager.Instance.StartVibra(0.6f);
		}
		yield break;
	}
}
