/*
 * Destroys its GameObject once a countdown has run out and no tk2d sprite animation or Unity
 * Animation it tracks is still playing. Awake takes a zero LifeTime from the particle lifetime
 * helper and fills empty animation lists from the children.
 */
using UnityEngine;
using System.Reflection;

[Obfuscation(Exclude = true)]
public class CAutoDestructTK2D : MonoBehaviour
{
	public float LifeTime = 0;
	public tk2dAnimatedSprite[] spriteAnimations;
	public Animation[] Animations;

	void Awake()
	{
		if(LifeTime == 0)
		{
			LifeTime = CUnityUtils.ParticleGetTotaLifeTime(gameObject);
		}
		if(spriteAnimations == null || spriteAnimations.Length == 0)
		{
			spriteAnimations = GetComponentsInChildren<tk2dAnimatedSprite>();
		}
		if( Animations == null || Animations.Length == 0 )
		{
			Animations = GetComponentsInChildren<Animation>();
		}
	}

	void Update()
	{
        // Once LifeTime drops below zero it stops decreasing, and each frame destruction then
        // waits until IsPlaying returns false.
        if(LifeTime >= 0)
		{
			LifeTime -= Time.deltaTime;
		}

        if (LifeTime < 0 && !IsPlaying())
        {
            Destroy(gameObject);
        }
    }

	private bool IsPlaying()
	{
		bool IsPlaying = false;
		if(spriteAnimations != null)
		{
			foreach(tk2dAnimatedSprite AnimSprite in spriteAnimations)
			{
				if(AnimSprite.Playing)
				{
					IsPlaying = true;
				}
			}
		}
		if(Animations != null)
		{
			foreach( Animation Run in Animations )
			{
				if(Run.isPlaying)
				{
					IsPlaying = true;
				}
			}
		}
		return IsPlaying;
	}
}
