using UnityEngine;
using MoreMountains.Tools;

namespace MoreMountains.CorgiEngine
{
	/// <summary>
	/// Add this component to a scene object
	/// It'll keep playing the clip on loop, and won't start over on scene transitions
	/// </summary>
	public class BackgroundMusic : PersistentHumbleSingleton<BackgroundMusic>
	{
		public AudioClip SoundClip;
		protected AudioSource _source;
	
		/// <summary>
		/// Triggers an initialization
		/// </summary>
		protected virtual void Start()
		{
			// The source is built at runtime as a 2D loop (spatialBlend 0), so volume ignores
			// listener position. Playback itself is handed to the SoundManager.
			_source=gameObject.AddComponent<AudioSource>();
			_source.playOnAwake=false;
			_source.spatialBlend=0f;
			_source.rolloffMode=AudioRolloffMode.Logarithmic;
			_source.loop=true;
			_source.clip=SoundClip;
			PersistentSingleton<SoundManager>.Instance.PlayBackgroundMusic(_source);
		}	
	}
}
