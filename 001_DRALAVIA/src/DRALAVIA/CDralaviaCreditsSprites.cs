/*
 * Scene singleton holding the credit sprites. GetSprite returns the first sprite whose name starts
 * with the given text, or NoPic when none matches. Awake sets the instance and OnDestroy clears
 * it.
 */
using UnityEngine;
using System;

using MoreMountains.Tools;
using MoreMountains.CorgiEngine;

namespace DRALAVIA
{
	[Serializable()]
	public class CDralaviaCreditsSprites : MonoBehaviour
	{
		public static CDralaviaCreditsSprites m_instance = null;
		
		public Sprite[] Sprites;
		public Sprite NoPic;
		
		public static CDralaviaCreditsSprites Instance {
			get {
				return m_instance;
			}
		}
		
		protected void Awake()
		{
			m_instance = this;
			
		}
		
		protected void OnDestroy()
		{
			m_instance = null;
		}
		
		public Sprite GetSprite(string _imageName)
		{
			foreach (Sprite item in Sprites)
			{
				if (item.name.StartsWith(_imageName))
				{
					return item;
				}
			}
			
			return NoPic;
		}
	}
}
