/*
 * Extends the base GUI manager with the game's HUD: hearts, mana bar, potion and arrow icons, a
 * level info box, a full-screen flash and fade image, four prompt buttons and an autosave
 * indicator. Start resolves HUD references through InitHUD first, because the refresh methods
 * return early while those references are null. It then draws health, mana and potion state and
 * sets how many hearts are visible. Other code reaches the manager through GetInstance and calls
 * the Refresh, Show and Switch methods when player state changes. The m_whiteFlash image is shared
 * by the flash and the fade-to-black effects.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using UnityEngine.UI;

namespace DRALAVIA
{
    public class CDralaviaGUIManager : GUIManager
    {
        public GameObject m_HUD_UI;

        public CDralaviaUIHealth HealthUI;
        public CDralaviaUIArrows ArrowUI;
        public CDralaviaUIMana ManaBarUI;
        public GameObject PotionUIObj;
        public CDralaviaUIPotion PotionUI;
        public CDralaviaSystemInfo m_systemInfoPanel;
        public Transform m_infoBox;
        public GameObject m_whiteFlash;
        [Space(20f)]
        public GameObject m_btnConfirm;
        public GameObject m_btnAbort;
        public GameObject m_btnInfo;
        public GameObject m_btnSkip;
        public CDralaviaUIRequester m_requester;
        public GameObject m_autoSave;

        /// <summary>
        /// Cached player character; RefreshHealth re-reads it from the game manager on every call,
        /// and the other methods search the scene only when it is null.
        /// </summary>
        protected CDralaviaCharacterBehavior _character;

        /// <summary>
        /// Seconds each flash stays on and then off in the count-only flash; m_flashTimeToStart is
        /// the delay before the first flash.
        /// </summary>
        public float m_flashTime = 0.04f;
        public float m_flashTimeToStart = 0.5f;


        // Singelton
        public static CDralaviaGUIManager GetInstance()
        {
            // Returns null when no manager exists or the existing one is not this subclass, so
            // callers that dereference the result need an instance of this type in the scene.
            return GUIManager.Instance as CDralaviaGUIManager;
        }

        protected override void Start()
        {
            _character = GameManager.Instance.Player as CDralaviaCharacterBehavior;

            // Init the HUD for character selection after game start
            InitHUD();

            // Refresh the UI - in case upgrades aren't set to the default start amount
            RefreshHealth();
            RefreshMana();
            RefreshPotion();
            ShowHearts();
        }

#region HEALTH_UI
        public void RefreshHealth()
		{
            // Reads the player from the game manager each time rather than trusting the cache, so
            // a replaced character is picked up.
            _character = CDralaviaGameManager.GetInstance().Player as CDralaviaCharacterBehavior;

            // If there is no character...
            if (_character == null)
            {
                FindPlayer();
            }


            if (HealthUI == null || _character == null || HealthUI.HealthSprites == null)
            {
                return;
            }

            float currentHealth = _character.HealthFox;
            int arrayIterator;

            // Five hearts is the base, and each heart upgrade adds one slot, so HealthSprites
            // needs at least that many entries.
            if (CDralaviaGameDataManager.Instance.HeartUpgrade <= 0)
                arrayIterator = 5;
            else
                arrayIterator = 5 + CDralaviaGameDataManager.Instance.HeartUpgrade;


            for (int i = arrayIterator - 1; i >= 0; i--)
            {
                // Each heart stands for 20 health: heart i is full once health reaches (i + 1) *
                // 20 and half when health is exactly 10 below that. With 50 health, hearts 0 (20)
                // and 1 (40) are full, heart 2 (60) is half because 60 - 10 equals 50, and higher
                // hearts are empty. Health of 45 leaves heart 2 empty, since only an exact match
                // gives a half heart.
                float heartContainerValue = ((float)i + 1) * 20.0f;

                if (heartContainerValue <= currentHealth)
                    HealthUI.HealthSprites[i].sprite = HealthUI.SpriteHealthFull;
                else if(heartContainerValue - 10.0f == _character.HealthFox)
                    HealthUI.HealthSprites[i].sprite = HealthUI.SpriteHealthHalf;
                else
                    HealthUI.HealthSprites[i].sprite = HealthUI.SpriteHealthEmpty;
            }
        }
#endregion

#region MANA_UI
        public void RefreshMana()
        {
            // If there is no character...
            if (_character == null)
            {
                FindPlayer();
            }

            if (ManaBarUI == null || _character == null)
            {
                return;
            }

            // The red fill is enabled only while mana is below the amount needed to switch
            // seasons. Both images get the same fill amount, so only the colour shown changes, not
            // the length.
            ManaBarUI.ManaFillRedImage.enabled = _character.ManaFox < CDralaviaSeasonManager.Instance.GetMinManaToSwitchSeason();

            // Fill is current mana as a share of the maximum, the 0 to 1 range an Image fillAmount
            // uses.
            float manaFilled = _character.ManaFox / _character.ManaMax;
            ManaBarUI.ManaFillImage.fillAmount = manaFilled;
            ManaBarUI.ManaFillRedImage.fillAmount = manaFilled;

            // Redraws the season upgrade bar too, when one exists, so it stays in step with the
            // mana shown here.
            if(CDralaviaUpgradeSeasonbar.Instance)
            {
                CDralaviaUpgradeSeasonbar.Instance.SetUpgradeBar();
            }
        }

        public void ResetMana()
        {
            // If there is no character...
            if (_character == null)
            {
                FindPlayer();
            }

            // The refill is skipped when there is no mana bar. It writes to the game manager's
            // player rather than the cached one and does not redraw the bar, so RefreshMana must
            // follow to show it.
            if (ManaBarUI == null || _character == null)
            {
                return;
            }
            (CDralaviaGameManager.GetInstance().Player as CDralaviaCharacterBehavior).ManaFox = (CDralaviaGameManager.GetInstance().Player as CDralaviaCharacterBehavior).ManaMax;
        }

        public void TriggerManaUIAnimation()
        {
            if (ManaBarUI == null)
                return;

            ManaBarUI.ManaFillImage.GetComponent<Animator>().SetTrigger(CDralaviaAnimationStrings.StartUIAniHash);
        }

        public void StartManaUIAnimationLoop()
        {
            if (ManaBarUI == null)
                return;

            // Fires the one-shot trigger first, then sets the loop flag so the animator keeps
            // repeating until StopManaUIAnimationLoop clears it.
            TriggerManaUIAnimation();
            ManaBarUI.ManaFillImage.GetComponent<Animator>().SetBool(CDralaviaAnimationStrings.LoopUIAniHash, true);
        }

        public void StopManaUIAnimationLoop()
        {
            if (ManaBarUI == null)
                return;

            ManaBarUI.ManaFillImage.GetComponent<Animator>().SetBool(CDralaviaAnimationStrings.LoopUIAniHash, false);
        }
#endregion

#region POTION_UI
        public void RefreshPotion()
        {
            if(PotionUI == null)
            {
                return;
            }

            PotionUI.SelectCurrent();
        }

        public void SwitchPotion()
        {
            if(PotionUI == null)
            {
                return;
            }

            // User feedback animation - switching Potion
            if (PotionUI.UIAnimator != null)
            {
                PotionUI.UIAnimator.SetTrigger(CDralaviaAnimationStrings.PopHash);
            }

            GetInstance().PotionUI.SwitchPotion();

            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_switch_potion_00");
        }

        
#endregion

#region ARROW_UI
        public void SwitchShot(CDralaviaBow.ArrowType _type, bool _doSwitch = true)
        {
            if (ArrowUI == null)
            {
                return;
            }

			// Maps the arrow type to its icon; any type not listed falls back to the standard
			// icon.
			switch (_type)
			{
                case CDralaviaBow.ArrowType.Standard:
                    ArrowUI.ArrowUI.sprite = ArrowUI.ArrowStandard;
                    break;
                case CDralaviaBow.ArrowType.Spread:
                    ArrowUI.ArrowUI.sprite = ArrowUI.ArrowGreen;
                    break;
                case CDralaviaBow.ArrowType.Fire:
                    ArrowUI.ArrowUI.sprite = ArrowUI.ArrowRed;
                    break;
                case CDralaviaBow.ArrowType.Boomerang:
                    ArrowUI.ArrowUI.sprite = ArrowUI.ArrowBlue;
                    break;
                default:
                    ArrowUI.ArrowUI.sprite = ArrowUI.ArrowStandard;
                    break;
            }

            // User feedback animation - switching shot
            if (ArrowUI.UIAnimator != null)
            {
                ArrowUI.UIAnimator.SetTrigger(CDralaviaAnimationStrings.PopHash);
            }

            // With false, only the icon, the pop animation and the sound change, and the arrow
            // selection is not advanced.
            if(_doSwitch)
                GetInstance().ArrowUI.SwitchArrow();

            CAudioManager.Instance.PlayAndFadeIn("sfx_ui_switch_shot_00");
        }
#endregion

#region ADDITIONAL_FUNCTIONS
        public void ShowHearts()
		{
            if (_character == null || HealthUI == null || HealthUI.HealthSprites == null)
            {
                CDralaviaDebug.LogWarning("ShowHearts: invalid variables!");
                return;
            }

            // Calculating height container value
            int heartContainerValue = _character.MaxHealthC / 20;
            // One heart per 20 points of maximum health, rounded down by integer division, so 100
            // gives 5 and 130 gives 6. In shooter mode exactly one heart is shown.
            if (InputManager.Instance && InputManager.Instance.m_playerActions != null &&
                InputManager.Instance.m_playerActions.m_isShooter)
            {
                heartContainerValue = 1;
            }

            // Showing / hiding hearts
            for (int i = 0; i < HealthUI.HealthSprites.Length; i++)
            {
                // Hearts beyond the count are hidden, so how many hearts are visible is set here
                // while RefreshHealth sets how full they are.
                if (i < heartContainerValue)
                {
                    HealthUI.HealthSprites[i].gameObject.SetActive(true);
                }
                else
                {
                    HealthUI.HealthSprites[i].gameObject.SetActive(false);
                }
            }
        }
#endregion

        public void InitHUD()
        {
            // Each reference is looked up only when it is not already assigned, so assigned values
            // take precedence.
            if (m_HUD_UI == null)
            {
                m_HUD_UI = GameObject.Find("HUD_UI");
            }

            if (m_HUD_UI != null)
            {
                if (HUD == null)
                {
                    // Expects HUD and PauseSplash under the first child of HUD_UI, and InfoBox and
                    // WhiteFlash under the first child of HUD. If the hierarchy changes, Find
                    // returns null and the following .gameObject access throws a
                    // NullReferenceException.
                    HUD = m_HUD_UI.transform.GetChild(0).Find("HUD").gameObject;
                }

                if (PauseScreen == null)
                {
                    PauseScreen = m_HUD_UI.transform.GetChild(0).Find("PauseSplash").gameObject;
                }


                if (PointsText == null && HUD != null)
                {
                    PointsText = HUD.transform.Find("Coins").Find("CoinsText").GetComponent<Text>();
                }

                if (HealthUI == null && HUD != null)
                {
                    HealthUI = HUD.GetComponentInChildren<CDralaviaUIHealth>();
                }

                if (ArrowUI == null && HUD != null)
                {
                    ArrowUI = HUD.GetComponentInChildren<CDralaviaUIArrows>();
                }

                if (ManaBarUI == null && HUD != null)
                {
                    ManaBarUI = HUD.GetComponentInChildren<CDralaviaUIMana>();
                }

                if (!PotionUIObj && HUD != null && HUD.GetComponentInChildren<CDralaviaUIPotion>())
                {
                    PotionUIObj = HUD.GetComponentInChildren<CDralaviaUIPotion>().gameObject;
                }

                if (PotionUI == null && HUD != null)
                {
                    PotionUI = HUD.GetComponentInChildren<CDralaviaUIPotion>();
                }

                if (m_infoBox == null && HUD != null)
                {
                    m_infoBox = HUD.transform.GetChild(0).Find("InfoBox");
                }

                if (m_whiteFlash == null && HUD != null)
                {
                    m_whiteFlash = HUD.transform.GetChild(0).Find("WhiteFlash").gameObject;
                }

                if (m_btnConfirm == null)
                {
                    // The four prompt buttons are taken by position from the end of HUD_UI's
                    // children: last is Skip, second to last Abort, third to last Confirm and
                    // fourth to last Info. Any other children must therefore come before them.
                    m_btnConfirm = m_HUD_UI.transform.GetChild(m_HUD_UI.transform.childCount - 3).gameObject;
                }

                if (m_btnAbort == null)
                {
                    m_btnAbort = m_HUD_UI.transform.GetChild(m_HUD_UI.transform.childCount - 2).gameObject;
                }

                if (m_btnInfo == null)
                {
                    m_btnInfo = m_HUD_UI.transform.GetChild(m_HUD_UI.transform.childCount - 4).gameObject;
                }

                if (m_btnSkip == null)
                {
                    m_btnSkip = m_HUD_UI.transform.GetChild(m_HUD_UI.transform.childCount - 1).gameObject;
                }
            }
            else
            {
                Debug.LogError("HUD_UI konnte nicht gefunden werden");
            }
        }

        public void SetActiveArrowUI(bool _active)
        {
            // Toggles only the Image component, so the object itself stays active.
            ArrowUI.ArrowUI.enabled = _active;
        }

        public void SetActivePotionUI(bool _active)
        {
			PotionUI.PotionUI.enabled = _active;
        }

        private void FindPlayer()
        {
            // Scene-wide search used as a fallback when no character is cached or the game manager
            // has none.
            _character = GameObject.FindObjectOfType<CDralaviaCharacterBehavior>();
        }

        public void ShowInfoBox(CDralaviaLevelInfo _lvlInfo, bool _isSeed, bool _isManaOre, bool _isGrindStone)
        {
            // Does nothing unless the level enables the info box and the box was found.
            if (_lvlInfo != null && _lvlInfo.ShowInfoBox)
            {
                if (m_infoBox != null)
                {
                    // Shows the totals first. For the item just picked up, it then overwrites that
                    // text with the count before pickup so ShowInfos can switch to the new count;
                    // with 3 seeds and _isSeed the box reads 2/5 and then 3/5.
                    m_infoBox.Find("SeedIcon").GetComponentInChildren<Text>(true).text = _lvlInfo.Seeds + "/5";
					m_infoBox.Find("ManaOre").GetComponentInChildren<Text>(true).text = (_lvlInfo.ManaSource ? 1 : 0) + "/1";
                    m_infoBox.Find("Grindstone").GetComponentInChildren<Text>(true).text = _lvlInfo.InfoGrindStones + "/2";


                    // Mana ore and grindstone rows are shown only for levels that have them; the
                    // seed row is always left as it is.
                    m_infoBox.Find("ManaOre").gameObject.SetActive(_lvlInfo.HasManaSource);
                    m_infoBox.Find("Grindstone").gameObject.SetActive(_lvlInfo.HasGrindStone);

                    if(_isSeed)
                    {
                        m_infoBox.Find("SeedIcon").GetComponentInChildren<Text>(true).text = (_lvlInfo.Seeds - 1) + "/5";
                    }

                    if(_isManaOre)
                    {
                        m_infoBox.Find("ManaOre").GetComponentInChildren<Text>(true).text = "0/1";
                    }

                    if(_isGrindStone)
                    {
                        m_infoBox.Find("Grindstone").GetComponentInChildren<Text>(true).text = (_lvlInfo.InfoGrindStones - 1) + "/2";
                    }

                    StartCoroutine(ShowInfos(_lvlInfo));
                }
            }
        }

        private IEnumerator ShowInfos(CDralaviaLevelInfo _lvlInfo)
        {
            // Timeline: the box appears, the counts update after 0.75 seconds, and the box hides
            // one second later. These waits use scaled time, so they stall while timeScale is 0.
            m_infoBox.gameObject.SetActive(true);

            yield return new WaitForSeconds(0.75f);
            m_infoBox.Find("SeedIcon").GetComponentInChildren<Text>().text = _lvlInfo.Seeds + "/5";

            // Rows a level lacks are hidden, so their text is not updated.
            if(_lvlInfo.HasManaSource)
            {
                m_infoBox.Find("ManaOre").GetComponentInChildren<Text>().text = (_lvlInfo.ManaSource ? 1 : 0) + "/1";
            }

            if (_lvlInfo.HasGrindStone)
            {
                m_infoBox.Find("Grindstone").GetComponentInChildren<Text>().text = _lvlInfo.InfoGrindStones + "/2";
            }

            yield return new WaitForSeconds(1.0f);
            m_infoBox.gameObject.SetActive(false);
        }

        public void ShowWhiteFlash(int _count = 2)
        {
            // Resets the colour to white because DoFadeToBlack leaves the same image black and
            // active.
            m_whiteFlash.GetComponent<Image>().color = Color.white;

            StartCoroutine(WhiteFlash(_count));
        }

        /// <summary>
        /// A call with only a count resolves to the overload above, which uses the
        /// m_flashTimeToStart and m_flashTime fields; this one uses the given delay and duration.
        /// </summary>
        public void ShowWhiteFlash(int _count = 2, float _waitToStart = 0.0f, float _flashTime = 0.04f)
        {
            m_whiteFlash.GetComponent<Image>().color = Color.white;

            StartCoroutine(WhiteFlash(_count, _waitToStart, _flashTime));
        }

        private IEnumerator WhiteFlash(int _flashCount)
        {
            if (m_whiteFlash)
            {
                // Starts hidden and opaque white, so a leftover fade is not visible during the
                // delay. Two flashes at 0.04 seconds take 0.16 seconds after the 0.5 second start
                // delay.
                m_whiteFlash.SetActive(false);
                Image image = m_whiteFlash.GetComponent<Image>();
                var col = Color.white;
                col.a = 1.0f;
                image.color = col;

                yield return new WaitForSeconds(m_flashTimeToStart);

                for (int i = 0; i < _flashCount; i++)
                {
                    m_whiteFlash.SetActive(true);
                    yield return new WaitForSeconds(m_flashTime);
                    m_whiteFlash.SetActive(false);
                    yield return new WaitForSeconds(m_flashTime);
                }
            }

            yield return null;
        }

        private IEnumerator WhiteFlash(int _flashCount, float _waitToStart, float _flashTime)
        {
            // Unlike the count-only variant, this does not hide the image before the delay, so its
            // current state stays visible until the first flash.
            if (m_whiteFlash)
            {
                yield return new WaitForSeconds(_waitToStart);

                for (int i = 0; i < _flashCount; i++)
                {
                    m_whiteFlash.SetActive(true);
                    yield return new WaitForSeconds(_flashTime);     
                    m_whiteFlash.SetActive(false);
                    yield return new WaitForSeconds(_flashTime);
                }
            }

            yield return null;
        }

        public void FadeToBlack(float _waitTime)
        {
            StartCoroutine(DoFadeToBlack(_waitTime));
        }

        private IEnumerator DoFadeToBlack(float _waitTime)
        {
            yield return new WaitForSeconds(_waitTime);

            // Fades from transparent to opaque black in steps of 0.01 every 0.015 seconds, about
            // 100 steps or roughly 1.5 seconds after the initial wait. The image is left active
            // and black afterwards.
            Image image = m_whiteFlash.GetComponent<Image>();
            var col = Color.black;
            col.a = 0.0f;
            image.color = col;
            GetInstance().m_whiteFlash.SetActive(true);

            while (col.a < 1.0f)
            {
                col.a += 0.01f;
                image.color = col;
                yield return new WaitForSeconds(0.015f);
            }

        }

        public void RefreshHUD()
        {
            ShowHearts();

            // If the potion widget reference was lost but its object is known, the object is
            // reactivated and the component is read again before refreshing.
            if(!PotionUI && PotionUIObj)
            {
                PotionUIObj.SetActive(true);
                PotionUI = PotionUIObj.GetComponent<CDralaviaUIPotion>();
            }

            if (PotionUI)
            {
                PotionUI.RefreshVis();
            }

            RefreshMana();
            RefreshHealth();

			ArrowUI.RefreshVis();
        }

        public void DisableButtons()
        {
            // Only this bulk method checks that the manager exists; the single-button methods
            // below assume it does.
            if(GetInstance())
            {
                GetInstance().m_btnConfirm.SetActive(false);
                GetInstance().m_btnAbort.SetActive(false);
                GetInstance().m_btnInfo.SetActive(false);
                GetInstance().m_btnSkip.SetActive(false);
            }
        }

        public void DisableButton(bool _abort, bool _confirm = false, bool _info = false, bool _skip = false)
        {
            // Each true flag hides its button; a false flag leaves that button as it is and does
            // not show it.
            if (_confirm)
            {
                GetInstance().m_btnConfirm.SetActive(false);
            }

            if (_abort)
            {
                GetInstance().m_btnAbort.SetActive(false);
            }

            if (_info)
            {
                GetInstance().m_btnInfo.SetActive(false);
            }

            if (_skip)
            {
                GetInstance().m_btnSkip.SetActive(false);
            }
        }

        public void ShowBtnConfirm(bool _show, int _textID = 0)
        {
            // The label is set from the localisation id even when hiding, and the id defaults to
            // 0.
            GetInstance().m_btnConfirm.GetComponentInChildren<Text>(true).text = CDralaviaLocaManager.GetInstance().Get(_textID);

            GetInstance().m_btnConfirm.SetActive(_show);
        }

        public void ShowBtnAbort(bool _show, int _textID = 0)
        {
            GetInstance().m_btnAbort.GetComponentInChildren<Text>(true).text = CDralaviaLocaManager.GetInstance().Get(_textID);
            
            GetInstance().m_btnAbort.SetActive(_show);
        }

        public void ShowBtnInfo(bool _show, int _textID = 0)
        {
            GetInstance().m_btnInfo.GetComponentInChildren<Text>(true).text = CDralaviaLocaManager.GetInstance().Get(_textID);

            GetInstance().m_btnInfo.SetActive(_show);
        }

        public void ShowBtnSkip(bool _show, int _textID = 0)
        {
            GetInstance().m_btnSkip.GetComponentInChildren<Text>(true).text = CDralaviaLocaManager.GetInstance().Get(_textID);

            GetInstance().m_btnSkip.SetActive(_show);
        }

        public void ShowAutoSave(float _time = 1.0f)
        {
            StartCoroutine(AutoSaveTime(_time));
        }

        private IEnumerator AutoSaveTime(float _time)
        {
            // Calls the parameterless private ShowAutoSave, not the public one, because C#
            // overload resolution prefers the method that needs no default arguments, so this does
            // not recurse.
            ShowAutoSave();
            yield return new WaitForSeconds(_time);
            DisableAutoSave();
        }

        private void ShowAutoSave()
        {
            m_autoSave.SetActive(true);

            // While the game is paused, the loop animation is turned off. The hide in AutoSaveTime
            // also waits on scaled time, so the indicator stays up until time runs again.
            if (Time.timeScale == 0.0f)
            {
                m_autoSave.GetComponent<Animator>().SetBool(CDralaviaAnimationStrings.loop, false);
            }
            else
            {
                m_autoSave.GetComponent<Animator>().SetBool(CDralaviaAnimationStrings.loop, true);
            }

            // The reset trigger restarts the animation each time the indicator is shown.
            m_autoSave.GetComponent<Animator>().SetTrigger(CDralaviaAnimationStrings.reset);
        }

        public void DisableAutoSave()
        {
            m_autoSave.SetActive(false);
        }
    }
}
