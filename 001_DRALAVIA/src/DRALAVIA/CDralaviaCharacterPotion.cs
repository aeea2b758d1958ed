/*
 * Spawns one-shot potion effects for the character and tracks whether a potion is active.
 * UsePotion creates or reuses one CAutoDestruct instance per potion kind, places it relative to
 * the character or the screen centre, calls the character's PotionStart and plays a sound. Each
 * instance gets EffectEnd added as a listener, which clears the state through the character's
 * PotionEnd. If a season-change animation is playing at that moment, the end is deferred and
 * Update polls until both animations have stopped. OnDestroy removes the listener from every
 * instance that was created.
 */
using UnityEngine;
using CommonUtility;

namespace DRALAVIA {

public class CDralaviaCharacterPotion : MonoBehaviour {

		public GameObject PrefabPotionComet;
		public Vector2 PotionCometOffset;
		public GameObject PrefabPotionFire;
		public Vector2 PotionFireOffset;
		public GameObject PrefabPotionIce;
		public Vector2 PotionIceOffset;
		public GameObject PrefabPotionNightmare;
		public Vector2 PotionNightmareOffset;
		public GameObject PrefabPotionSpirit;
		public Vector2 PotionSpiritOffset;
		public GameObject PrefabPotionTendril;
		public Vector2 PotionTendrilOffset;
		public GameObject PrefabPotionThunder;
		public Vector2 PotionThunderOffset;
		/// <summary>
		/// Horizontal shifts for the two outer thunder bolts; UsePotion subtracts both of them from
		/// the character's x.
		/// </summary>
		public float PotionThunderLeftOffset;
		public float PotionThunderRightOffset;
		public GameObject PrefabPotionTornado;
		public Vector2 PotionTornadoOffset;
		public GameObject PrefabPotionWave;
		public Vector2 PotionWaveOffset;

		private CAutoDestruct m_PotionComet;
		private CAutoDestruct m_PotionFire;
		private CAutoDestruct m_PotionIce;
		private CAutoDestruct m_PotionNightmare;
		private CAutoDestruct m_PotionSpirit;
		private CAutoDestruct m_PotionTendril;
		/// <summary>
		/// Three slots, one per bolt, allocated the first time Thunder is used.
		/// </summary>
		private CAutoDestruct[] m_PotionThunder;
		private CAutoDestruct m_PotionTornado;
		private CAutoDestruct m_PotionWave;

		private CDralaviaCharacterBehavior m_character;

		/// <summary>
		/// True from EffectStart until EffectEnd completes, and still true while an end is
		/// deferred, so UsePotion refuses new potions during that wait.
		/// </summary>
		private bool m_currentPotionActive;
		/// <summary>
		/// Set when an end was postponed by a season-change animation; Update clears it once the
		/// end is finished.
		/// </summary>
		private bool m_checkCharacterPotionAnimation;

		public bool ActivePotion
		{
				get { return m_currentPotionActive; }
		}

		protected void Awake()
		{
				m_character = GetComponent<CDralaviaCharacterBehavior>();
		}

		public void Update()
		{
				// Polls only while an end is deferred; once neither animation plays it ends with
				// false, so the animation check isn't repeated.
				if(m_checkCharacterPotionAnimation){
						if(!m_character.IsAnimationActive("Fox_seasonchangein") && !m_character.IsAnimationActive("Fox_seasonchangeout")){
								m_checkCharacterPotionAnimation = false;
								EffectEnd(false);
						}
				}
		}

		public void UsePotion(EPotionType _potionType)
		{
				// One potion at a time: a call while one is active, including during a deferred
				// end, does nothing and doesn't set UsedPotion.
				if(ActivePotion){
						return;
				}
				bool usePotion = false;
				switch(_potionType){
						case(EPotionType.Comet):
								// Comet, Nightmare and Spirit are anchored to the mid-screen world
								// position plus their offset; Fire, Ice, Tornado and Water are
								// placed at the character's position plus their offset.
								CreatePotionObject(PrefabPotionComet, ref m_PotionComet, true, CGenerals.GetMidScreenWorldPos() + PotionCometOffset);
								EffectStart();
								CAudioManager.Instance.PlayAndFadeIn("sfx_potion_comet_00");
								usePotion = true;
								break;
						case(EPotionType.Fire):
								CreatePotionObject(PrefabPotionFire, ref m_PotionFire, true, (Vector2)transform.position + PotionFireOffset);
								EffectStart();
								CAudioManager.Instance.PlayAndFadeIn("sfx_potion_fire_00");
								usePotion = true;
								break;
						case(EPotionType.Ice):
								CreatePotionObject(PrefabPotionIce, ref m_PotionIce, true, (Vector2)transform.position + PotionIceOffset);
								EffectStart();
								CAudioManager.Instance.PlayAndFadeIn("sfx_potion_ice_00");
								usePotion = true;
								break;
						case(EPotionType.Nightmare):
								CreatePotionObject(PrefabPotionNightmare, ref m_PotionNightmare, true, CGenerals.GetMidScreenWorldPos() + PotionNightmareOffset);
								EffectStart();
								CAudioManager.Instance.PlayAndFadeIn("sfx_potion_nightmare_00");
								usePotion = true;
								break;
						case(EPotionType.Spirit):
								CreatePotionObject(PrefabPotionSpirit, ref m_PotionSpirit, true, CGenerals.GetMidScreenWorldPos() + PotionSpiritOffset);
								EffectStart();
								CAudioManager.Instance.PlayAndFadeIn("sfx_potion_spirit_00");
								usePotion = true;
								break;
						case(EPotionType.Tendril):
								// Tendril takes the character's x but the screen centre's y.
								CreatePotionObject(PrefabPotionTendril, ref m_PotionTendril, true, new Vector2(transform.position.x, CGenerals.GetMidScreenWorldPos().y) + PotionTendrilOffset);
								EffectStart();
								CAudioManager.Instance.PlayAndFadeIn("sfx_potion_tendril_00");
								usePotion = true;
								break;
						case(EPotionType.Thunder):
								if(m_PotionThunder == null){
										m_PotionThunder = new CAutoDestruct[3];
								}
								// The three bolts share the prefab, the mid-screen y and
								// PotionThunderOffset, and differ only in x.
								CreatePotionObject(PrefabPotionThunder, ref m_PotionThunder[0], true, new Vector2(transform.position.x - PotionThunderLeftOffset, CGenerals.GetMidScreenWorldPos().y) + PotionThunderOffset);
								CreatePotionObject(PrefabPotionThunder, ref m_PotionThunder[1], true, new Vector2(transform.position.x, CGenerals.GetMidScreenWorldPos().y) + PotionThunderOffset);
								CreatePotionObject(PrefabPotionThunder, ref m_PotionThunder[2], true, new Vector2(transform.position.x - PotionThunderRightOffset, CGenerals.GetMidScreenWorldPos().y) + PotionThunderOffset);
								EffectStart();
								CAudioManager.Instance.PlayAndFadeIn("sfx_potion_thunder_00");
								usePotion = true;
								break;
						case(EPotionType.Tornado):
								CreatePotionObject(PrefabPotionTornado, ref m_PotionTornado, true, (Vector2)transform.position + PotionTornadoOffset);
								EffectStart();
								CAudioManager.Instance.PlayAndFadeIn("sfx_potion_tornado_00");
								usePotion = true;
								break;
						case(EPotionType.Water):
								CreatePotionObject(PrefabPotionWave, ref m_PotionWave, true, (Vector2)transform.position + PotionWaveOffset);
								// The wave is flipped only when the sign of its x scale disagrees
								// with facing, because a reused instance keeps its last scale.
								// Example: scale.x 1 with direction.x -1 becomes -1, and a later
								// use facing right flips it back to 1. A facing x of 0 leaves the
								// scale unchanged.
								if((m_PotionWave.transform.localScale.x > 0f && m_character.GetDirection().x < 0f) || (m_PotionWave.transform.localScale.x < 0f && m_character.GetDirection().x > 0f)){
										m_PotionWave.transform.localScale = new Vector3(m_PotionWave.transform.localScale.x * -1f, m_PotionWave.transform.localScale.y, m_PotionWave.transform.localScale.z);
								}
								EffectStart();
								CAudioManager.Instance.PlayAndFadeIn("sfx_potion_water_00");
								usePotion = true;
								break;
				}

				// Every listed enum case sets this flag; a value outside those cases leaves game
				// data untouched.
				if(usePotion){
						CDralaviaGameDataManager.Instance.UsedPotion = true;
				}
		}

		private void CreatePotionObject(GameObject _prefab, ref CAutoDestruct _objInstance)
		{
				// Passing false keeps the instance where it is, so a newly created one stays at
				// its spawn point (0, -50, 0).
				CreatePotionObject(_prefab, ref _objInstance, false, Vector2.zero);
		}

		private void CreatePotionObject(GameObject _prefab, ref CAutoDestruct _objInstance, bool _setPos, Vector2 _pos)
		{
				// Each slot is instantiated only once and then reused, so EffectEnd is added on
				// creation and never stacked on the same instance.
				if(_objInstance == null){
						if(_prefab == null){
								CDralaviaDebug.LogError("Potion Prefab not exists!");
								// The slot stays null, so the next call tries to create it again.
								return;
						}
						// Spawned at (0, -50, 0) with the prefab's rotation; the caller's position
						// is applied below when one is given.
						GameObject obj = Instantiate(_prefab, new Vector3(0, -50, 0), _prefab.transform.rotation) as GameObject;
						// The CAutoDestruct may sit on the root or on a child; the children are
						// searched only when the root has none.
						_objInstance = obj.GetComponent<CAutoDestruct>();
						if(!_objInstance){
								_objInstance = obj.GetComponentInChildren<CAutoDestruct>();
						}
						_objInstance.AddListener(EffectEnd);
				}

				if(_setPos){
						_objInstance.transform.position = _pos;
				}
				// Activated on every use, including reuse of an instance that had been
				// deactivated.
				_objInstance.gameObject.SetActive(true);
		}

		private void EffectStart()
		{
				m_character.PotionStart();
				m_currentPotionActive = true;
		}

		private void EffectEnd()
		{
				// This parameterless form is the listener added to each instance, and it requests
				// the season-change check.
				EffectEnd(true);
		}

		private void EffectEnd(bool checkCharacterAnimation)
		{
				if(checkCharacterAnimation){
						// Ending during a season-change animation is postponed: ActivePotion stays
						// true and PotionEnd isn't called until Update sees both animations
						// stopped.
						if(m_character.IsAnimationActive("Fox_seasonchangein") || m_character.IsAnimationActive("Fox_seasonchangeout")){
								m_checkCharacterPotionAnimation = true;
								return;
						}
				}
				m_checkCharacterPotionAnimation = false;
				m_character.PotionEnd();
				m_currentPotionActive = false;
		}

		public void OnDestroy()
		{
				// Unity's bool test on a component is false for a missing or destroyed object, so
				// only live instances are unhooked.
				if(m_PotionComet){
						m_PotionComet.RemoveListener(EffectEnd);
				}
				if(m_PotionFire){
						m_PotionFire.RemoveListener(EffectEnd);
				}
				if(m_PotionIce){
						m_PotionIce.RemoveListener(EffectEnd);
				}
				if(m_PotionNightmare){
						m_PotionNightmare.RemoveListener(EffectEnd);
				}
				if(m_PotionSpirit){
						m_PotionSpirit.RemoveListener(EffectEnd);
				}
				if(m_PotionTendril){
						m_PotionTendril.RemoveListener(EffectEnd);
				}
				if(m_PotionThunder != null){
						for(int i=0; i < m_PotionThunder.Length; ++i){
								if(m_PotionThunder[i] != null){
										m_PotionThunder[i].RemoveListener(EffectEnd);
								}
						}
				}
				if(m_PotionTornado){
						m_PotionTornado.RemoveListener(EffectEnd);
				}
				if(m_PotionWave){
						m_PotionWave.RemoveListener(EffectEnd);
				}
		}
}

}
