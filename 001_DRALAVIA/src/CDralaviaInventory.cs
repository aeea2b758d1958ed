/*
 * Fills an inventory screen from the game data manager singleton on Start and again each time the
 * object is enabled, so reopening the screen shows current progress. Each Set method returns early
 * when that manager does not exist. Entries are found by fixed child positions under the assigned
 * transforms. For bayonet, moves and barks, the object at child 1, then child 0, of an entry is
 * active while that item is not obtained and hidden once it is.
 */
using UnityEngine;
using UnityEngine.UI;
using MoreMountains.CorgiEngine;
using MoreMountains.Tools;
using MoreMountains.InventoryEngine;
using MoreMountains.CorgiEngine.CharacterCapabilities.SwitchAppareance;
using DRALAVIA;

public class CDralaviaInventory : MonoBehaviour
{
    public Transform m_currency;
    public Transform[] m_barks;
    public Transform m_moves;
    public Transform m_bayonet;

    private void Start()
    {
        SetValues();
    }

    private void OnEnable()
    {
        SetValues();
    }

    private void SetValues()
    {
        SetCurrency();
        SetBarks();
        SetMoves();
        SetBayonet();
    }

    private void SetBayonet()
    {
        if(DRALAVIA.CDralaviaGameDataManager.Instance == null)
        {
            return;
        }

        // Tiers are cumulative: with BayonetUpgrade 2 the markers of the first two entries are
        // hidden and the third stays active.
        m_bayonet.GetChild(0).GetChild(1).GetChild(0).gameObject.SetActive(DRALAVIA.CDralaviaGameDataManager.Instance.BayonetUpgrade >= 1 ? false : true);
        m_bayonet.GetChild(1).GetChild(1).GetChild(0).gameObject.SetActive(DRALAVIA.CDralaviaGameDataManager.Instance.BayonetUpgrade >= 2 ? false : true);
        m_bayonet.GetChild(2).GetChild(1).GetChild(0).gameObject.SetActive(DRALAVIA.CDralaviaGameDataManager.Instance.BayonetUpgrade >= 3 ? false : true);
    }

    private void SetMoves()
    {
        if (DRALAVIA.CDralaviaGameDataManager.Instance == null)
        {
            return;
        }

        // A move counts as learned only when its value is exactly 1; any other value leaves the
        // marker active.
        m_moves.GetChild(0).GetChild(1).GetChild(0).gameObject.SetActive(DRALAVIA.CDralaviaGameDataManager.Instance.SpinAttack == 1 ? false : true);
        m_moves.GetChild(1).GetChild(1).GetChild(0).gameObject.SetActive(DRALAVIA.CDralaviaGameDataManager.Instance.StompAttack == 1 ? false : true);
        m_moves.GetChild(2).GetChild(1).GetChild(0).gameObject.SetActive(DRALAVIA.CDralaviaGameDataManager.Instance.RoundSlashAttack == 1 ? false : true);
    }

    private void SetBarks()
    {
        bool barks = true;

        if (DRALAVIA.CDralaviaGameDataManager.Instance == null)
        {
            return;
        }

        // The count is fixed at four, so m_barks and CollectedBarks must each have at least four
        // entries.
        for (int tmpBarks = 0; tmpBarks < 4; tmpBarks++)
        {
            m_barks[tmpBarks].GetChild(1).GetChild(0).gameObject.SetActive(DRALAVIA.CDralaviaGameDataManager.Instance.CollectedBarks[tmpBarks] == barks ? false : true);
        }
    }

    private void SetCurrency()
    {
        if (DRALAVIA.CDralaviaGameDataManager.Instance == null)
        {
            return;
        }

        if (!m_currency)
        {
            return;
        }

        // The totals after the slash are fixed text, so 12 collected seeds shows as "12/40".
        m_currency.GetChild(0).GetComponentInChildren<Text>().text = DRALAVIA.CDralaviaGameDataManager.Instance.CollectedSeeds + "/40";
        m_currency.GetChild(1).GetComponentInChildren<Text>().text = DRALAVIA.CDralaviaGameDataManager.Instance.CollectedManaOre + "/6";
        m_currency.GetChild(2).GetComponentInChildren<Text>().text = DRALAVIA.CDralaviaGameDataManager.Instance.CollectedGrindStones + "/12";
    }
}
