/*
 * Handles collecting a bark. When the player touches it, the player is marked as being in the
 * outro and the bark's looping sound is swapped for the pickup sound. The bark is then recorded as
 * collected and the game is saved. Update waits until the player is grounded, then opens the outro
 * dialog and triggers the outro animation. A win sound follows after a short delay. If a flash
 * image is set, it fades in, then the season is reset, the finished scene's logic is removed and
 * the game returns to the map.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

using SensorToolkit;
using Com.LuisPedroFonseca.ProCamera2D;

using DRALAVIA;


public class CDralaviaPickupBark : CDralaviaPickup
{
	public int m_barkID = -1;
	public float m_waitSecBeforFlash = 2f;

	[Space(10)]
	public Image m_flash;
	public Color m_flashColor;

	[Space(10)]
	[Tooltip("Time befor show dialog.")]
	public CDralaviaDialog m_outroDialog;

	Animator m_playerAnim;

	bool m_showOutro = false;

	CDralaviaCharacterBehavior m_player;

	void Start()
	{
		if (!CDralaviaGameManager.GetInstance().Player)
		{
			return;
		}
		m_playerAnim = CDralaviaGameManager.GetInstance().Player.GetComponent<Animator>();
	}
	void OnDestroy()
	{
		if(CAudioManager.Instance == null)
		{
			return;
		}
		CAudioManager.Instance.Stop("sfx_bark_loop_00");
	}

	void Update()
	{
		// The player may not exist yet at Start, so the animator is fetched here once the outro is
		// pending.
		if (m_showOutro && !m_playerAnim && CDralaviaGameManager.GetInstance().Player)
		{
			m_playerAnim = CDralaviaGameManager.GetInstance().Player.GetComponent<Animator>();
		}
		if (m_showOutro && m_playerAnim && m_playerAnim.GetComponent<CorgiController>().State.IsGrounded)
		{
			m_showOutro = false;
			m_outroDialog.OpenDialogAfterSec(0.6f);
			ShowOutro();
		}
	}

	protected override void DoPickupLogic()
	{
		base.DoPickupLogic();

		m_player = FindObjectOfType<CDralaviaCharacterBehavior>();
		if (m_player)
		{
			m_player.BehaviorState.IsOutro = true;
		}

		// Stop Loop sfx
		CAudioManager.Instance.Stop("sfx_bark_loop_00");
		CAudioManager.Instance.PlayAndFadeIn("sfx_bark_pickup_00");


		// Bark IDs start at 1. For example, ID 3 marks CollectedBarks[2] and sets StoryProgress to
		// 3 unless it is already 20. The default of -1 skips this block.
		if (m_barkID - 1 >= 0)
		{
			CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Instance.SeasonA);
			CDralaviaGameDataManager.Instance.CollectedBarks[m_barkID - 1] = true;

			if (CDralaviaGameDataManager.Instance.StoryProgress != 20)
			{
				CDralaviaGameDataManager.Instance.StoryProgress = m_barkID;
			}
		}

		m_showOutro = true;

		CDralaviaGUIManager.GetInstance().ShowAutoSave();
		CDralaviaGameManager.GetInstance().SaveCurrentValues();
	}

	void ShowOutro()
	{
		if (!m_playerAnim)
		{
			return;
		}

		m_playerAnim.SetTrigger(CDralaviaAnimationStrings.StartOutroHash);

		Invoke("WinSound",0.2f);
		if (m_flash)
		{
			StartCoroutine(Flash());
		}
	}

	void WinSound()
	{
		CAudioManager.Instance.PlayAndFadeIn("lvl_win");
	}

	IEnumerator Flash()
	{
		yield return new WaitForSeconds(m_waitSecBeforFlash);

		m_flash.color = m_flashColor;
		Color col = m_flash.color;
		// Alpha rises by 0.01 per 0.015 s wait, so a fade that starts from alpha 0 takes about 100
		// steps, at least 1.5 seconds.
		while (col.a < 1)
		{
			col.a += 0.01f;
			m_flash.color = col;
			yield return new WaitForSeconds(0.015f);
		}

		yield return new WaitForSeconds(0.2f);
		CDralaviaSeasonManager.Instance.SetSeason(CDralaviaSeasonManager.Instance.SeasonA);

		// Remove finished level logic
		CLogicManager.Instance.RemoveLogic(CLogicManager.Instance.GetLogicBySceneName(SceneManager.GetActiveScene().name));

		CAudioManager.Instance.Stop("lvl_win");
		CDralaviaGameManager.GetInstance().GotoMap();
	}

	public override void OnTriggerEnter2D(Collider2D collider)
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

		// Only the first child and the collider are switched off, not the whole object, because
		// Update and the Flash coroutine on this object must keep running.
		m_Triggered = true;
		transform.GetChild(0).gameObject.SetActive(false);
		transform.GetComponent<Collider2D>().enabled = false;
	}
}
