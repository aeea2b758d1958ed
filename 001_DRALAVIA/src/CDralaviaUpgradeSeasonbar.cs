/*
 * Sizes and positions a mana upgrade bar image according to the saved ManaUpgrade level. A static
 * Instance gives other code access to it. SetUpgradeBar maps the level to an entry of
 * m_upgdateStates for x position and width, and hides the image at level 3. SetNoManaBar and its
 * animated coroutine variant switch to a fixed full-width layout and set m_noManaBar, so later
 * SetUpgradeBar calls leave the bar alone.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CDralaviaUpgradeSeasonbar : MonoBehaviour
{
	/// <summary>
	/// Set by the first instance to wake; any later one removes its own component, not its
	/// GameObject.
	/// </summary>
	public static CDralaviaUpgradeSeasonbar Instance = null;
	public CUpgrageState[] m_upgdateStates;

	private int m_upgrageID;
    private RectTransform m_upgradeBar;
    private Image m_upgradeImage;
    /// <summary>
    /// Once true, SetUpgradeBar stops changing the bar. Only the two no-mana-bar methods set it,
    /// and Start resets it.
    /// </summary>
    private bool m_noManaBar = false;

	[System.Serializable]
	public class CUpgrageState
	{
		public int m_stateID;
		public float m_width;
		public float m_xPos;
	}

    void Awake()
    {
      //check if Instance already exists
      if (Instance != null)
      {
        //Destroys this instance if there is already an existing one
        DestroyImmediate(this);
        return;
      }
      //set this instance as the persistent instance
      Instance = this;
    }

    // Use this for initialization
    void Start()
    {
        m_upgradeImage = GetComponent<Image>();
        m_noManaBar = false;
        SetUpgradeBar();
    }

    public void SetUpgradeBar()
    {
        // Returns without changes when there is no game data yet, so the bar keeps its scene
        // layout.
        if (GetComponent<RectTransform>() == null || DRALAVIA.CDralaviaGameDataManager.Instance == null)
        {
            return;
        }

        m_upgradeBar = GetComponent<RectTransform>();
        m_upgrageID = DRALAVIA.CDralaviaGameDataManager.Instance.ManaUpgrade;
        if (m_noManaBar)
        {
            // upgrade finished so show no mana bar but full bar
            return;
        }

        if (m_upgradeImage)
        {
            // Level 3 hides the image, so m_upgdateStates needs an entry for each lower level that
            // occurs. For example, level 1 uses entry 1's m_xPos and m_width, with the height
            // fixed at 0.25.
            if (m_upgrageID == 3)
            {
                m_upgradeImage.enabled = false;
                return;
            }
            else
            {
                m_upgradeImage.enabled = true;
            }
        }
        else
        {
            CDralaviaDebug.LogError("upgrade season bar: image invalid!");
        }

        Vector3 localPos = m_upgradeBar.localPosition;
        localPos.x = m_upgdateStates[m_upgrageID].m_xPos;
        m_upgradeBar.localPosition = localPos;

        m_upgradeBar.sizeDelta = new Vector2(m_upgdateStates[m_upgrageID].m_width, 0.25f);
    }

    public void SetNoManaBar()
	{
        m_upgradeBar = GetComponent<RectTransform>();

        Image image = GetComponent<Image>();
        image.enabled = true;

        Vector3 localPos = m_upgradeBar.localPosition;
        localPos.x = 1.1874f;
        m_upgradeBar.localPosition = localPos;

        m_upgradeBar.sizeDelta = new Vector2(2.344f, 0.25f);

        m_noManaBar = true;
    }


    /// <summary>
    /// Does anything only when driven as a coroutine, for example through StartCoroutine.
    /// </summary>
    public IEnumerator SetNoManaBarWithAnimation()
    {
        m_upgradeBar = GetComponent<RectTransform>();

        Image image = GetComponent<Image>();
        image.enabled = true;

        Vector3 localPos = m_upgradeBar.localPosition;
        localPos.x = 1.1874f;
        m_upgradeBar.localPosition = localPos;

        m_noManaBar = true;

        // Growth starts from the width of the level last read by SetUpgradeBar and adds 0.05 every
        // 0.025 s, snapping to the target on the final step. For example, from 2.2 the widths are
        // 2.25, 2.30, then the target.
        float currentWidth = m_upgdateStates[m_upgrageID].m_width;
        float targetWidth = 2.344f;

        while (currentWidth < targetWidth)
        {
            currentWidth += 0.05f;

            if (currentWidth >= targetWidth)
            {
                m_upgradeBar.sizeDelta = new Vector2(targetWidth, 0.25f);
                break;
            }
            else
            {
                m_upgradeBar.sizeDelta = new Vector2(currentWidth, 0.25f);

                yield return new WaitForSeconds(0.025f);
            }
        }

        yield return null;
    }
}
