/*
 * Once m_start is set by the trigger, the camera target stays on the boss, and the offset eases
 * toward m_newOffset only on frames where smoothing is on and the boss reports death.
 */
using MoreMountains.CorgiEngine;
using UnityEngine;

/// <summary>
/// Moves the camera offset toward m_newOffset once the boss is dead, after something carrying
/// CDralaviaHealtSpitefulSpider has entered this trigger.
/// </summary>
public class CDralaviaSwitchCameraOffset : MonoBehaviour
{
	public Vector3 m_newOffset;
	public bool m_switchSmooth;
	public CDralaviaHealtSpitefulSpider m_bossHealth;

	public float m_smoothSpeed = 2.0f;
	private Vector3 m_helpPos = Vector3.zero;

	private CameraController m_camController;

	private bool m_start;

	private void Start()
	{
		this.m_camController = FindObjectOfType<CameraController>();
	}

	private void Update()
	{
		if (this.m_start && this.m_switchSmooth && this.m_bossHealth.IsDie())
		{
			// The interpolation factor is speed times frame time, for example 2 × 0.016 = 0.032 at
			// 60 fps. Each frame covers only a small share of the remaining gap, so the offset
			// slows as it nears the goal.
			this.m_camController.CameraOffset = Vector3.Slerp(this.m_camController.CameraOffset, this.m_newOffset, this.m_smoothSpeed * Time.deltaTime);
			if (Vector3.Distance(this.m_camController.CameraOffset, this.m_newOffset) < 0.1f)
			{
				// Clearing m_start ends the easing. Without the 0.1 threshold, Update would keep
				// interpolating toward a goal it only ever approaches.
				this.m_start = false;
			}
		}
	}

	private void OnTriggerEnter2D(Collider2D _col)
	{
		if (_col.GetComponent<CDralaviaHealtSpitefulSpider>())
		{
			this.m_start = true;
			this.m_camController.ChangeTarget(this.m_bossHealth.transform);
		}
	}
}
