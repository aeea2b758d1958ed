/*
 * Keeps the arrow selector panel in step with the arrow count stored in game data, where each
 * child of m_arrowSelectVis is one arrow slot and that slot's first child marks the selected one.
 * SwitchArrow cycles the selection through the unlocked slots, and RefreshVis redraws which slots
 * are shown and which one is marked. AddNextArrow jumps to the newest slot and tells the GUI
 * manager to switch to the matching shot type. CurArrowCount is treated as the highest unlocked
 * index, so slots 0 through CurArrowCount are visible.
 */
using UnityEngine.UI;
using UnityEngine;

namespace DRALAVIA
{
    /// <summary> Controls the uipanel on the arrow states.</summary>
    public class CDralaviaUIArrows : MonoBehaviour 
    {
        //variables for the 4 possible arrow sprites and their ui
        public Image ArrowUI;
        public Animator UIAnimator;
        /// <summary>
        /// Needs at least CurArrowCount + 1 children, each with a first child used as the selection
        /// marker.
        /// </summary>
        public Transform m_arrowSelectVis; 

        public Sprite ArrowStandard;
        public Sprite ArrowGreen;
        public Sprite ArrowRed;
        public Sprite ArrowBlue;

        //The current arrow the index is referencing to
        private int m_currentArrowID = 0; 

        //--------------------------------------------------------------------------------------------
        /// <summary> init</summary>
        void Start()
        {
            // Clamps a negative count to 0 so that slot 0 always counts as unlocked.
            if (CDralaviaGameDataManager.Instance.CurArrowCount < 0)
            {
                CDralaviaGameDataManager.Instance.CurArrowCount = 0;
            }
        }

        //--------------------------------------------------------------------------------------------
        /// <summary> Switch the ui arrrow vis</summary>
        public void SwitchArrow()
        {
            int oldArrow = m_currentArrowID;
            // Wraps after the highest unlocked index; with CurArrowCount 2, the selection goes 0,
            // 1, 2, 0.
            m_currentArrowID++;
            if (m_currentArrowID > CDralaviaGameDataManager.Instance.CurArrowCount)
            {
                m_currentArrowID = 0;
            }

            m_arrowSelectVis.GetChild(oldArrow).GetChild(0).gameObject.SetActive(false);
            m_arrowSelectVis.GetChild(m_currentArrowID).GetChild(0).gameObject.SetActive(true);
        }

        //--------------------------------------------------------------------------------------------
        /// <summary> Refresh the ui vis</summary>
        public void RefreshVis()
        {
            for (int i = 0; i < m_arrowSelectVis.childCount; i++)
            {
                // Slot i is shown when i <= CurArrowCount, and only the current slot has its
                // marker on.
                m_arrowSelectVis.GetChild(i).gameObject.SetActive(i <= CDralaviaGameDataManager.Instance.CurArrowCount);
                m_arrowSelectVis.GetChild(i).GetChild(0).gameObject.SetActive(i == m_currentArrowID);
            }
        }

        //--------------------------------------------------------------------------------------------
        /// <summary> Reveal the next arrow</summary>
        public void AddNextArrow()
        {
            int oldArrow = m_currentArrowID;
            // The newest arrow sits at index CurArrowCount; values outside 1..3 map to the
            // standard shot.
            m_currentArrowID = CDralaviaGameDataManager.Instance.CurArrowCount;

            CDralaviaBow.ArrowType type;
            switch (m_currentArrowID)
            {
                case 1: type = CDralaviaBow.ArrowType.Spread; break;
                case 2: type = CDralaviaBow.ArrowType.Fire; break;
                case 3: type = CDralaviaBow.ArrowType.Boomerang; break;
                default: type = CDralaviaBow.ArrowType.Standard; break;
            }
            CDralaviaGUIManager.GetInstance().SwitchShot(type, false);

            m_arrowSelectVis.GetChild(oldArrow).GetChild(0).gameObject.SetActive(false);
            m_arrowSelectVis.GetChild(m_currentArrowID).GetChild(0).gameObject.SetActive(true);

            for (int i = 0; i < m_arrowSelectVis.childCount; i++)
            {
                m_arrowSelectVis.GetChild(i).gameObject.SetActive(i <= CDralaviaGameDataManager.Instance.CurArrowCount);
                m_arrowSelectVis.GetChild(i).GetChild(0).gameObject.SetActive(i == m_currentArrowID);
            }
        }
    }
}
