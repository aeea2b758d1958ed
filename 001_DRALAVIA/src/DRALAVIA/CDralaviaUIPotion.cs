/*
 * Manages the HUD potion slot: a working copy of the saved potions, a current slot index, and the
 * sprites that show the slot's contents and selection. SetTempPotions copies the saved potions
 * into m_playerPotions. Buying, switching and using then act on that copy; BoughtPotion also
 * writes to the saved data, and SaveUsedPotions writes the whole copy back. RefreshVis shows or
 * hides the potion frame according to shooter mode and enables one selection child per bottle.
 * Most lookups are bounded by CurBottleCount rather than by the array length.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;

namespace DRALAVIA
{
    public class CDralaviaUIPotion : MonoBehaviour
    {
        public Image PotionUI;//UI to display the currently equipped potion 
        public Animator UIAnimator;//the animator that handles the UI
        public Sprite EmptyPotion;//The sprite that shows when no potion is equipped
        [HideInInspector]
        public Sprite[] Potions = new Sprite[9];//an array of potion sprites
        /// <summary>
        /// Selected slot. SwitchPotion keeps it within 0 to CurBottleCount-1, and it indexes both
        /// m_playerPotions and the children of m_potionSelectVis.
        /// </summary>
        public int m_currentPotionID;
        public Transform m_potionSelectVis;
        public Transform m_potionFrame;

        private int  m_potionIdx = -1;
        /// <summary>
        /// Null until SetTempPotions or the PlayerPotions setter runs. Every method except
        /// SelectCurrent and RefreshVis indexes it directly.
        /// </summary>
        private EPotionType[] m_playerPotions;

        public EPotionType[] PlayerPotions {
            get {
                return m_playerPotions;
            }
            set{
                m_playerPotions = value;
            }
        }

        private void Start()
        {
            RefreshVis();
        }

        /// <summary>
        /// Buying potion with selectable frame 0 1 or 2
        /// </summary>
        /// <param name="_type">potion type enum</param>
        public bool BoughtPotion(EPotionType _type)
        {
            if (_type != EPotionType.None)
            {
                var potions = CDralaviaGameDataManager.Instance.Potions;
                // Only the current slot is checked. If it holds anything in either the saved data
                // or the working copy, the purchase is refused with false.
                if (potions[m_currentPotionID] == EPotionType.None && m_playerPotions[m_currentPotionID] == EPotionType.None)
                {
                    CDralaviaGameDataManager.Instance.SetPotion(m_currentPotionID, _type);
                    m_playerPotions[m_currentPotionID] = _type;
                    // The sprite is picked through the GUI manager's PotionUI component rather
                    // than through this object's own current slot.
                    PotionUI.sprite = Potions[(int)CDralaviaGUIManager.GetInstance().PotionUI.GetCurrentPotion()];
                    return true;
                }
                else
                {
                    Debug.LogWarning("All slots are taken.");
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Switch potion in selectable frame without setting a bottle content 
        /// </summary>
        public void SwitchPotion()
        {
            // Advances cyclically over the bottles; with CurBottleCount 3 the slot goes 0, 1, 2,
            // 0. preID is kept so its highlight can be cleared.
            int preID = m_currentPotionID;
            m_currentPotionID++;
            if (m_currentPotionID >= CDralaviaGameDataManager.Instance.CurBottleCount)
            {
                m_currentPotionID = 0;
            }//if there are no potions, then show the empty Potion
            if (m_playerPotions[m_currentPotionID] != EPotionType.None)
                PotionUI.sprite = Potions[(int)m_playerPotions[m_currentPotionID]];
            else
                PotionUI.sprite = EmptyPotion;

            //set visual selection of potion
            //disable previous selection
            m_potionSelectVis.GetChild(preID).GetChild(0).gameObject.SetActive(false);
            //enable selection of new potion
            m_potionSelectVis.GetChild(m_currentPotionID).GetChild(0).gameObject.SetActive(true);
        }

        public void UsePotion()
        {
            // Empties only the working copy; the saved data keeps the potion until SaveUsedPotions
            // runs.
            if (m_playerPotions[m_currentPotionID] != EPotionType.None)
            {
                PotionUI.sprite = EmptyPotion;
                m_playerPotions[m_currentPotionID] = EPotionType.None;
            }
        }

        public int FindFreePotion()
        {
            for (int i = 0; i < CDralaviaGameDataManager.Instance.CurBottleCount; i++)
            {
                if (m_playerPotions[i] == EPotionType.None)
                    return i;
            }
            // -1 when every bottle slot is filled or CurBottleCount is 0.
            return -1;
        }

        /// <summary>
        /// Set visual selection of potion
        /// When selecting a potion by loading the ui on screen the selected and set visual is different
        /// because we are not saving simultaneously while selecting a potion
        /// </summary>
        public void SelectCurrent()
        {         
            // Unlike the other methods, this tolerates a missing or empty working copy and then
            // leaves the sprite unchanged.
            if (CDralaviaGameManager.GetInstance() != null)
            {
                if (m_playerPotions != null && m_playerPotions.Length > 0)
                {
                    if (m_playerPotions[m_currentPotionID] != EPotionType.None)
                        PotionUI.sprite = Potions[(int)m_playerPotions[m_currentPotionID]];
                    else
                        PotionUI.sprite = EmptyPotion;
                }
            }
        }

        public EPotionType GetCurrentPotion()
        {
            // Requires m_playerPotions to be set and m_currentPotionID to be inside it.
            return m_playerPotions[m_currentPotionID];
        }

        /// <summary>
        /// Check if potion type is already in inventory
        /// </summary>
        public bool IsInInventory(EPotionType _potion)
        {
            for (int i = 0; i < CDralaviaGameDataManager.Instance.CurBottleCount; i++)
            {
                // Only the first CurBottleCount slots count. Passing EPotionType.None reports
                // whether any free slot exists.
                if (m_playerPotions[i] == _potion)
                    return true;
            }
            return false;
        }

        public void RefreshVis()
        {
            // The frame part runs only when InputManager and its player actions exist. In shooter
            // mode the frame and image are hidden, and the method returns before touching the
            // selection children.
            if (InputManager.Instance)
            {
                if (InputManager.Instance.m_playerActions != null)
                {
                    if (InputManager.Instance.m_playerActions.m_isShooter) //potion frame disable
                    {
                        if (m_potionFrame)
                            m_potionFrame.gameObject.SetActive(false);

                        if (PotionUI)
                            PotionUI.gameObject.SetActive(false);

                        return;
                    }
                    else //potion frame enable
                    {
                        if (m_potionFrame)
                            m_potionFrame.gameObject.SetActive(true);

                        if (PotionUI)
                        {
                            PotionUI.gameObject.SetActive(true);
                            // With no bottles the image object stays active but its Image
                            // component is not drawn.
                            if (CDralaviaGameDataManager.Instance.CurBottleCount <= 0)
                            {
                                PotionUI.GetComponent<Image>().enabled = false;
                            }
                            else
                            {
                                PotionUI.GetComponent<Image>().enabled = true;
                            }
                        }
                    }
                }
            }

            // Children of m_potionSelectVis map one-to-one to bottle slots. Those below
            // CurBottleCount are shown, and only child m_currentPotionID has its first child
            // enabled as the highlight.
            for (int i = 0; i < m_potionSelectVis.childCount; ++i)
            {
                if (i < CDralaviaGameDataManager.Instance.CurBottleCount)
                {
                    m_potionSelectVis.GetChild(i).gameObject.SetActive(true);
                }
                else
                {
                    m_potionSelectVis.GetChild(i).gameObject.SetActive(false);
                }

                if (i == m_currentPotionID)
                {
                    m_potionSelectVis.GetChild(i).GetChild(0).gameObject.SetActive(true);
                }
                else
                {
                    m_potionSelectVis.GetChild(i).GetChild(0).gameObject.SetActive(false);
                }
            }
        }

        public void SetTempPotions()
        {
            // ToArray builds a separate array, so changes to m_playerPotions reach the saved data
            // only through SetPotion calls.
            m_playerPotions = CDralaviaGameDataManager.Instance.Potions.ToArray();
        }

        public void SaveUsedPotions()
        {
            // Writes back every slot of the copy, including any beyond CurBottleCount.
            for (int i = 0; i < m_playerPotions.Length; i++)
            {
                CDralaviaGameDataManager.Instance.SetPotion(i, m_playerPotions[i]);
            }
        }
    }
}
