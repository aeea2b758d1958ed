/*
 * Plays m_sfxName through the audio manager. PlayAttackSound plays once until ResetAttackSound
 * clears the flag, and PlaySound plays whenever the object is on screen. StopSound stops the sound
 * and disables both methods from then on.
 */
using UnityEngine;
using MoreMountains.Tools;

public class CiasPlaySoundWithAnimation : MonoBehaviour
{
	bool m_soundIsPlaed;

	public string	m_sfxName = string.Empty;

	bool			m_play = true;
	
	public void PlayAttackSound()
	{
		if(!m_play)
		{
			return;
		}

		if (m_soundIsPlaed)
		{
			return;
		}

		m_soundIsPlaed = true;
		CAudioManager.Instance.Play(m_sfxName);

	}

	public void PlaySound()
	{
		if(!m_play)
		{
			return;
		}

		if(DRALAVIA.CGenerals.IsOnScreen(transform))
		{
			CAudioManager.Instance.Play(m_sfxName);
		}

	}

	public void ResetAttackSound()
	{
		m_soundIsPlaed = false;
	}

	public void StopSound()
	{
		m_play = false;

		if(!string.IsNullOrEmpty(m_sfxName))
		{
			CAudioManager.Instance.Stop(m_sfxName);
		}

	}
}
