using System.Collections;
using System.Runtime.CompilerServices;
using MoreMountains.Tools;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Handles the behaviour of the level selection buttons, only used in the Demo level selection screen, no need for any specific setup.
	/// </summary>

	public class LevelSelector : MonoBehaviour 
	{
		public string LevelName;

		public CDralaviaUIRequester m_requestMsgDlg;
		public float m_originalMusicVolume;
		/// <summary>
		/// Set while OnRequestStart runs, so repeated confirmations cannot start a second
		/// transition.
		/// </summary>
		private bool m_waitForCoFunction = false;

		/// <summary>
		/// Goes to the specified level
		/// </summary>
		public virtual void GoToLevel()
		{
			LevelManager.Instance.GotoLevel(LevelName);
		}

		/// <summary>
		/// Restarts the current level
		/// </summary>
		public virtual void RestartLevel()
		{	
			GameManager.Instance.UnPause();
			LoadingSceneManager.LoadScene(SceneManager.GetActiveScene().name);
		}

		/// <summary>
		/// Asks for confirmation before going back to the title screen
		/// </summary>
		public virtual void BackToTitle()
		{
			CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_buy_00", PlayType.NORMAL, 0f);
			InputManager.Instance.RunStop();
			m_requestMsgDlg.ShowRequest(CDralaviaUIRequester.RequestType.BackToTitle, 22, 20, RequesResult);
		}

		public virtual void BackToMap()
		{
			// Here the map request is refused with a different sound, and no dialog is shown.
			if (InputManager.Instance.m_isHubArea || (DRALAVIA.CDralaviaGameManager.GetInstance().m_isBolusLvl))
			{
				CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_noCash", PlayType.NORMAL, 0f);

				return; //hub area or bonus lvl
			}

			CAudioManager.Instance.PlayAndFadeIn("sfx_ui_shop_buy_00", PlayType.NORMAL, 0f);
			InputManager.Instance.RunStop();
			m_requestMsgDlg.ShowRequest(CDralaviaUIRequester.RequestType.BackToMap, 22, 20, RequesResult);
		}


		void RequesResult(bool _result, CDralaviaUIRequester.RequestType _type)
		{
			// Confirming starts the transition; refusing restores music volume and closes the
			// dialog.
			if (_result == true)
			{
				InputManager.Instance.RunStop();
				if (m_waitForCoFunction == false)
					StartCoroutine(OnRequestStart(_type));
			}
			else
			{
				CAudioManager.Instance.SetCategoryVolume(AudioCategory.MUSIC, m_originalMusicVolume);
				if (_type == CDralaviaUIRequester.RequestType.BackToTitle)
				{
					// When cancelling the title request, pause control goes back to a world map
					// navigator, only if one exists.
					var m_nav = FindObjectOfType<CDralaviaWorldMapNav>();
					if (m_nav)
					{
						GameManager.Instance.UnPause();
						m_nav.PauseIsPressed();
					}
				}
				StartCoroutine(CloseRequest());
			}
		}

		IEnumerator OnRequestStart(CDralaviaUIRequester.RequestType _type)
		{
			m_waitForCoFunction = true;
			DRALAVIA.CDralaviaGameManager.GetInstance().Paused = true;
			// Pause first, mark the dialog open after 0.05 s, then wait 0.5 s before removing
			// logics.
			yield return new WaitForSeconds(0.05f);

			InputManager.Instance.m_dialogOpen = true;
			yield return new WaitForSeconds(0.5f);

			if (_type == CDralaviaUIRequester.RequestType.BackToMap)
			{
				// Values are reset and the current and HUD logics removed before leaving for the
				// map.
				DRALAVIA.CDralaviaGameManager.GetInstance().ResetValues();
				CLogicManager.Instance.RemoveLogic(DRALAVIA.CDralaviaGameManager.GetInstance().m_CurrentLogic);
				CLogicManager.Instance.RemoveLogic(CLogicManager.Instance.GetLogicBySceneName("HUD"));
				DRALAVIA.CDralaviaGameManager.GetInstance().GotoMap();
			}
			else if (_type == CDralaviaUIRequester.RequestType.BackToTitle)
			{
				DRALAVIA.CDralaviaGameManager.GetInstance().m_goToTitle = true; //여러 스테이지에서 같은 옵젝이 활성화 되는 것을 방지하기 위해 기존 스테이지 옵젝들을 삭제하고 ui스킵 후 호출되는 코드에서 로딩스테이지를 등록
				CLogicManager.Instance.RemoveLogic(CLogicManager.Instance.GetLogicBySceneName(SceneManager.GetActiveScene().name));
				CLogicManager.Instance.RemoveLogic(CLogicManager.Instance.GetLogicBySceneName("HUD"));
				CLogicManager.Instance.AddLogic<CDralaviaLoadingScene>();
			}

			// Runs after either branch: flags are cleared and music volume restored.
			m_waitForCoFunction = false;
			DRALAVIA.CDralaviaGameManager.GetInstance().Paused = false;
			InputManager.Instance.m_dialogOpen = false;
			CAudioManager.Instance.SetCategoryVolume(AudioCategory.MUSIC, m_originalMusicVolume);
		}

		IEnumerator CloseRequest()
		{
			yield return new WaitForSeconds(0.1f);
			// Cleared after a short delay rather than at once.
			InputManager.Instance.m_dialogOpen = false;

		}
	}
}
