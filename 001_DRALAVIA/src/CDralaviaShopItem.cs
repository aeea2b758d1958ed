/*
 * Holds one shop entry's data and turns it into availability, icon state and a price.
 * RequirementCheck runs on Start and again at the start of Refresh, and it only ever moves
 * m_available from false to true. Refresh then swaps the "Icon" and "Icon_NA" objects found under
 * the parent. The three price getters read integers from CStaticDataManager, cache them in m_price
 * and return that cache. When a lookup throws, they log the error and return the previous price,
 * which is zero before any lookup has succeeded.
 */
using UnityEngine;
using DRALAVIA;

public class CDralaviaShopItem : MonoBehaviour
{
	public enum RequirementType
	{
		Wasp,
		Spider,
		Backed,
		none
	};
	public enum ToolWeaponType
	{
		Heart,
		Manabar,
		Bayonet,
		Move,
		none
	};

	public CDralaviaDialog.DialogInfo[] m_dialog;
	public int m_nameID;
	public string m_priceID = string.Empty;
	public string m_secondPriceID = string.Empty;
	public RequirementType m_requirementType = RequirementType.none;
	public bool m_available;
	public bool m_needCheat;

	public EPotionType m_type = EPotionType.None;

	public ToolWeaponType m_toolWeaponType = ToolWeaponType.none;

	public GameObject m_itemFrame;

	public bool m_soldOut = false;

	/// <summary>
	/// Last price that was looked up successfully; returned again when a later lookup throws.
	/// </summary>
	private int m_price;

	void Start()
	{
		RequirementCheck();
	}

	/// <summary>
	/// Requirements check.
	/// </summary>
	private void RequirementCheck()
	{
		// Items that are already available are never checked again, so nothing here takes
		// availability away.
		if (m_available == false)
		{
			switch (m_requirementType)
			{
				case RequirementType.Wasp:
					m_available = CDralaviaGameDataManager.Instance.CollectedBarksCount >= 2;
					break;
				case RequirementType.Spider:
					// With m_needCheat set and UnlockPotion false, a present m_itemFrame and the
					// parent object are hidden instead. Without a frame, the else branch keeps the
					// item unavailable until UnlockPotion is set. With UnlockPotion true, only the
					// bark count decides.
					m_available = CDralaviaGameDataManager.Instance.CollectedBarksCount >= 3;

					// cheat "TrueBitter"
					if (CDralaviaGameDataManager.Instance.UnlockPotion == false && m_needCheat == true && m_itemFrame)
					{
						m_itemFrame.SetActive(false);
						transform.parent.gameObject.SetActive(false);
					}
					else if (m_needCheat)
					{
						m_available = m_available && CDralaviaGameDataManager.Instance.UnlockPotion;
					}

					break;
				case RequirementType.Backed:
					break;
				case RequirementType.none:
					break;
			}
		}
	}

	public void Refresh()
	{
		RequirementCheck();

		// Sold-out takes precedence over availability. Both icons are looked up by name, so the
		// parent needs children named exactly "Icon" and "Icon_NA".
		if (m_soldOut)
		{
			transform.parent.Find("Icon").gameObject.SetActive(false);
			transform.parent.Find("Icon_NA").gameObject.SetActive(true);
		}
		else
		{
			transform.parent.Find("Icon").gameObject.SetActive(m_available);
			transform.parent.Find("Icon_NA").gameObject.SetActive(!m_available);
		}
	}
	/// <summary>
	/// Gets the name.
	/// </summary>
	public string GetName()
	{
		return CDralaviaLocaManager.GetInstance().Get(m_nameID);
	}

	/// <summary>
	/// Get the message.
	/// </summary>
	public string GetMessage()
	{
		// Reads only the first dialog entry, so m_dialog needs at least one element.
		return CDralaviaLocaManager.GetInstance().Get(m_dialog[0].messageID);
	}

	public int GetPotionPrice()
	{
		try
		{
			int price = CStaticDataManager.Instance.GetInt(m_priceID);
			m_price = price;
		}
		catch (System.Exception e)
		{
			CDralaviaDebug.LogError("static data manager value invalid. m_priceID: " + m_priceID + " ErrorMessage: " + e.Message);
		}

		return m_price;
	}

	public int GetToolPrice(bool _heart)
	{
		try
		{
			int id = 0;
			if (_heart)
			{
				// A negative upgrade level is clamped to 0, and the key is m_priceID followed by
				// the next level. For example, HeartUpgrade 2 reads m_priceID + "3". At level 5 or
				// above the price is 0.
				id = CDralaviaGameDataManager.Instance.HeartUpgrade < 0 ? 0 : CDralaviaGameDataManager.Instance.HeartUpgrade;
				if ((id + 1) > 5)
				{
					m_price = 0;
				}
				else
				{
					int price = CStaticDataManager.Instance.GetInt(m_priceID + (id + 1));
					m_price = price;
				}
			}
			else
			{
				// Same scheme as the heart branch: ManaUpgrade 0 reads m_priceID + "1".
				id = CDralaviaGameDataManager.Instance.ManaUpgrade < 0 ? 0 : CDralaviaGameDataManager.Instance.ManaUpgrade;
				// Mana tops out at 3, which matches the hidden bar in CDralaviaUpgradeSeasonbar.
				if ((id + 1) > 3)
				{
					m_price = 0;
				}
				else
				{
					int price = CStaticDataManager.Instance.GetInt(m_priceID + (id + 1));
					m_price = price;
				}
			}
		}
		catch (System.Exception e)
		{
			CDralaviaDebug.LogError("static data manager value invalid. m_priceID: " + m_priceID + " ErrorMessage: " + e.Message);
		}
		return m_price;
	}

	public int GetArmoryPrice(bool _bayonet)
	{
		try
		{
			int id = 0;
			if (_bayonet)
			{
				// Same scheme with a cap of 3: BayonetUpgrade 0, 1 and 2 read suffixes 1 to 3.
				id = CDralaviaGameDataManager.Instance.BayonetUpgrade < 0 ? 0 : CDralaviaGameDataManager.Instance.BayonetUpgrade;

				if ((id + 1) > 3)
				{
					m_price = 0;
				}
				else
				{
					int price = CStaticDataManager.Instance.GetInt(m_priceID + (id + 1));
					m_price = price;
				}
			}
			else
			{
				// The sum of the three attack values picks the next move's price key, and
				// m_priceID is not used. For example, a sum of 1 reads "Move2Stomp". At a sum of 3
				// or more the item is flagged sold out, which Refresh then shows.
				id = CDralaviaGameDataManager.Instance.SpinAttack;
				id += CDralaviaGameDataManager.Instance.StompAttack;
				id += CDralaviaGameDataManager.Instance.RoundSlashAttack;

				if ((id + 1) > 3)
				{
					m_price = 0;
					m_soldOut = true;
				}
				else
				{
					string data = (id + 1) == 1 ? "Move1DoubleJumpSpin" : (id + 1) == 2 ? "Move2Stomp" : "Move3Roundhouse";
					int price = CStaticDataManager.Instance.GetInt(data);
					m_price = price;
				}
			}
		}
		catch (System.Exception e)
		{
			CDralaviaDebug.LogError("static data manager value invalid. m_priceID: " + m_priceID + " ErrorMessage: " + e.Message);
		}
		return m_price;
	}
}
