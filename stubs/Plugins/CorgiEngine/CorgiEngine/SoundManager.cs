// Stands in for the Corgi Engine asset's SoundManager.
using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.CorgiEngine
{
	public partial class SoundManager : PersistentSingleton<SoundManager>
	{
		protected AudioSource _backgroundMusic;

		/// <summary>
		/// Stops the music playing and plays this source instead.
		/// </summary>
		public virtual void PlayBackgroundMusic(AudioSource musicAudioSource)
		{
			if (_backgroundMusic != null)
			{
				_backgroundMusic.Stop();
			}
			_backgroundMusic = musicAudioSource;
			_backgroundMusic.Play();
		}
	}
}
