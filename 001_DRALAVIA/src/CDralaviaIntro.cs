/*
 * Plays a story intro as a series of panels. Each child of m_storyParts is one panel, and the text
 * box shows the localised string at the same index in m_textLocIds, so that array needs at least
 * one entry per panel. m_canNav gates input: ShowText sets it once text appears, and a Confirm
 * press clears it during the transition. Confirm closes the panel, and NextStoryPart swaps panels
 * 1.5 seconds later, then opens the next one or calls StartGame after the last. Skip calls
 * StartGame at once.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using MoreMountains.CorgiEngine;
using DRALAVIA;


public class CDralaviaIntro : CDralaviaMenuNav
{
	public Animator m_animLeaves;
	public Animator m_animBlackScreen;
	public Transform m_storyParts;
	public Text m_txtBox;
	public int[] m_textLocIds;
	protected int m_storyInx = 0;
	
	protected override void Start()
	{
		m_canNav = false;
		OpenAnim();
		m_txtBox.text = CDralaviaLocaManager.GetInstance().Get(m_textLocIds[m_storyInx]);
		StartCoroutine(ShowText(true, 1.0f));
	}

	protected override void Update()
	{
		if(m_canNav)
		{
			NavMenu();
		}
	}

	protected override void NavMenu()
	{
		if (InputManager.Instance.m_playerActions == null)
		{
			InputManager.Instance.ResetPlayerActions();
		}

		if (InputManager.Instance.m_playerActions.Confirm.WasPressed)
		{
            ButtonPress();
		}
		else if(InputManager.Instance.m_playerActions.Skip.WasPressed)
		{
			CDralaviaStoryIntro.Instance.StartGame();
			m_canNav = true;
		}
	}

	protected override void ButtonPress(bool _isSubMenu = false)
	{
		// Blocks a second Confirm during a transition, which would otherwise start another
		// NextStoryPart and skip a panel.
		if (!m_canNav)
		{
			return;
		}

		m_canNav = false;
		CloseAnim();
		StartCoroutine(ShowText(false, 0.0f));
		StartCoroutine(NextStoryPart(1.5f));
	}

	protected virtual IEnumerator NextStoryPart(float _waitTime)
	{
        yield return new WaitForSeconds(_waitTime);

		m_storyParts.GetChild(m_storyInx).gameObject.SetActive(false);
		m_storyInx++;

		if (m_storyInx < m_storyParts.childCount)
		{
			m_storyParts.GetChild(m_storyInx).gameObject.SetActive(true);
		}

		yield return new WaitForSeconds(0.1f);

		// Example with three panels: advancing from index 2 makes m_storyInx 3, no panel is
		// activated, and the game starts.
		if (m_storyInx >= m_storyParts.childCount)
		{
			CDralaviaStoryIntro.Instance.StartGame();
			m_canNav = true;
			yield return null;
		}
		else
		{
			m_txtBox.text = CDralaviaLocaManager.GetInstance().Get(m_textLocIds[m_storyInx]);
			OpenAnim();
			StartCoroutine(ShowText(true, 1.0f));
		}
	}
    
	protected void CloseAnim()
	{
		CAudioManager.Instance.PlayAndFadeIn("sfx_ui_story_panel_back_00");
		m_animLeaves.SetBool("close", true);
	}

	protected void OpenAnim()
	{
		CAudioManager.Instance.PlayAndFadeIn("sfx_ui_story_panel_00");
		if(m_animLeaves)
		{
			m_animLeaves.SetBool("close", false);
		}
	}

	protected IEnumerator ShowText(bool _show, float _waitTime)
	{
		yield return new WaitForSeconds(_waitTime);

		m_txtBox.enabled = _show;

		m_canNav = _show;

		ShowButtons();
	}

	
}
