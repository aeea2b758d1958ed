/*
 * Shows a modal yes/no requester, or a message-only one for AutoSave, and reports the choice
 * through a callback. ShowRequest sets the dialog-open and paused flags, disables the GUI buttons,
 * picks the localized text and frame, and stores the callback. Update then flips between yes and
 * no on Left/Right and finishes on Confirm. Finishing goes through RequestResult, which closes the
 * root, unpauses, hides the pause screen and invokes the callback with the choice and the type.
 * After a short delay it clears m_dialogOpen for some types.
 */
using System.Collections;
using System.Collections.Generic;
using DRALAVIA;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.UI;

public class CDralaviaUIRequester : MonoBehaviour
{
	public enum RequestType
	{
		BackToMap,
		BackToTitle,
		DeleteSlot,
		AutoSave,
	};

	public GameObject m_root;
	public GameObject[] m_frames;
	public GameObject[] m_backGround;
	public GameObject m_yesSelection;
	public GameObject m_noSelection;

	/// <summary>
	/// Callback supplied by ShowRequest; cleared after one invocation so it cannot fire again.
	/// </summary>
	private System.Action<bool, RequestType> m_result;
	/// <summary>
	/// Current choice, true while yes is highlighted.
	/// </summary>
	private bool m_request;
	private RequestType m_msgType;

	private void Awake()
	{
		if (m_root == null)
		{
			m_root = transform.Find("root").gameObject;
		}

		m_yesSelection.SetActive(m_request);
		m_noSelection.SetActive(!m_request);
	}

	public void ShowRequest(RequestType _type, int _confirmBtnID, int _AbortBtnID, System.Action<bool, RequestType> _Result)
	{
		// Every request starts with no selected, whatever was chosen last time.
		m_request = false;
		string msg = string.Empty;
		m_msgType = _type;

		m_yesSelection.SetActive(false);
		m_noSelection.SetActive(true);

		// to lock the dpad in gamda
		InputManager.Instance.m_dialogOpen = true;

		// block buttons
		CDralaviaGUIManager.GetInstance().DisableButtons();

		// show global ask menu
		CDralaviaGUIManager.GetInstance().ShowBtnConfirm(true, _confirmBtnID);

		// AutoSave uses frame 1 and hides the yes/no selectors; the other types use frame 0.
		// m_msgType must already be set, because ShowFrame reads it.
		switch (_type)
		{
			case RequestType.BackToMap:
				msg = CDralaviaLocaManager.GetInstance().Get(3);
				ShowFrame(0);
				break;
			case RequestType.BackToTitle:
				msg = CDralaviaLocaManager.GetInstance().Get(24);
				ShowFrame(0);
				break;
			case RequestType.DeleteSlot:
				msg = CDralaviaLocaManager.GetInstance().Get(19);
				ShowFrame(0);
				break;
			case RequestType.AutoSave:
				msg = CDralaviaLocaManager.GetInstance().Get(4);
				ShowFrame(1);
				break;
		}

		m_root.SetActive(true);

		// set text message
		Text text = m_root.transform.Find("msg").GetComponent<Text>();
		if (text != null)
		{
			text.text = msg;
		}

		// Update reacts only while Paused is true and m_root is active, so both are set here
		// before any input is read.
		PersistentSingleton<GameManager>.Instance.Paused = true;

		m_result = _Result;
	}

	/// <summary>
	/// m_frames and m_backGround are index-aligned: after hiding all of them, the same _frameID
	/// shows one of each. Both arrays need an element at that index.
	/// </summary>
	private void ShowFrame(int _frameID = 0)
	{
		foreach (GameObject go in m_frames)
		{
			go.SetActive(false);
		}

		foreach (GameObject go in m_backGround)
		{
			go.SetActive(false);
		}

		m_frames[_frameID].SetActive(true);

		m_backGround[_frameID].SetActive(true);

		if (m_msgType != RequestType.AutoSave)
		{
			// yes and no selection
			m_yesSelection.transform.parent.gameObject.SetActive(true);
			m_noSelection.transform.parent.gameObject.SetActive(true);
		}
		else
		{
			m_yesSelection.transform.parent.gameObject.SetActive(false);
			m_noSelection.transform.parent.gameObject.SetActive(false);
		}
	}

	private void Update()
	{
		if (PersistentSingleton<GameManager>.Instance.Paused && m_root.activeSelf == true)
		{
			// Without player actions no answer can be given, so the request resolves at once with
			// no.
			if (!InputManager.Instance || InputManager.Instance.m_playerActions == null)
			{
				m_request = false;
				RequestResult(m_result);
				return;
			}

			if (InputManager.Instance)
			{
				// Left and Right both flip the choice. AutoSave has no choice to flip, so Confirm
				// dismisses it with m_request still false.
				if (m_msgType != RequestType.AutoSave
					&& (InputManager.Instance.m_playerActions.Left.WasPressed ||
						InputManager.Instance.m_playerActions.Right.WasPressed)
				)
				{
					CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_cursor_00", PlayType.SFX);
					m_request = !m_request;
					m_yesSelection.SetActive(m_request);
					m_noSelection.SetActive(!m_request);
					// Returning here skips the Confirm check on the frame the choice changed.
					return;
				}
			}

			if (InputManager.Instance)
			{
				if (InputManager.Instance.m_playerActions.Confirm.WasPressed)
				{
					ConfirmPress();
				}
			}
		}
	}

	// info button delete slot
	private void InfoPress()
	{
		switch (m_msgType)
		{
			case RequestType.BackToMap:
				// requester was invoked but no thanks was pressed
				RequestResult(m_result);
				break;
			case RequestType.DeleteSlot:
				RequestResult(m_result);
				break;
		}
	}


	/// <summary>
	/// Every type plays the buy sound and reports through RequestResult; the callback tells yes
	/// from no by m_request.
	/// </summary>
	private void ConfirmPress()
	{
		CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_buy_00", PlayType.SFX);
		switch (m_msgType)
		{
			case RequestType.BackToTitle:
				// requester was invoked but no thanks was pressed
				RequestResult(m_result);
				break;
			case RequestType.AutoSave:
				// requester was invoked but no thanks was pressed
				RequestResult(m_result);
				break;
			case RequestType.BackToMap:
				// switch to map
				RequestResult(m_result);
				break;
			case RequestType.DeleteSlot:
				// delete slot
				RequestResult(m_result);
				break;
		}
	}

	private void RequestResult(System.Action<bool, RequestType> _result)
	{
		// Close runs first, so the callback sees the game unpaused and the pause screen hidden.
		Close();
		StartCoroutine(ResetInputs());

		if (_result != null )
			_result(m_request, m_msgType);

		m_result = null;
	}

	private IEnumerator ResetInputs()
	{
		// After 0.1 s, m_dialogOpen is cleared, but only for DeleteSlot and AutoSave; the other
		// types leave it as ShowRequest set it.
		yield return new WaitForSeconds(.1f);
		if (m_msgType == RequestType.DeleteSlot || m_msgType == RequestType.AutoSave)
		{
			InputManager.Instance.m_dialogOpen = false;
		}
	}


	private void Close()
	{
		m_root.SetActive(false);
		// Time scale is restored together with the pause flag.
		PersistentSingleton<GameManager>.Instance.ResetTimeScale();
		PersistentSingleton<GameManager>.Instance.Paused = false;

		// block buttons
		CDralaviaGUIManager.GetInstance().DisableButtons();

		// time to hide final menu
		CDralaviaGUIManager.GetInstance().PauseScreen.SetActive(false);
	}
}
