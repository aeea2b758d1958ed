/*
 * Damage source whose first child Collider2D is enabled only while the season is B, switched by a
 * listener on CDralaviaSeasonManager. The damage amount is read from static data at wake-up; the
 * listener is added in Start and removed in OnDestroy when the manager still exists. Until the
 * first season change the collider keeps its scene state.
 */
using UnityEngine;
using MoreMountains.CorgiEngine;
using DRALAVIA;

public class CDralaviaThundercloud : CDralaviaGiveDamage
{
    private Collider2D          m_Collider;

    //--------------------------------------------------------------
    //
    // [Unitiy] Methods
    //
    //--------------------------------------------------------------

    protected override void Awake()
    {
        base.Awake();

        m_Collider = GetComponentInChildren<Collider2D>();

        DamageToGive = CStaticDataManager.Instance.GetInt("APEnemyGroupLow");
    }

    protected void Start()
    {
        CDralaviaSeasonManager.Instance.AddListener(OnSeaonChange);
    }

    protected void OnDestroy()
    {
        if (CDralaviaSeasonManager.Instance != null)
        {
            CDralaviaSeasonManager.Instance.RemoveListener(OnSeaonChange);
        }
    }
    
    

    //--------------------------------------------------------------
    //
    // Methods
    //
    //--------------------------------------------------------------

    public void OnSeaonChange(bool _seasonChangeToB)
    {
        if (!_seasonChangeToB)
        {
            m_Collider.enabled = false;
        }else
        {
            m_Collider.enabled = true;
        }
    }
}
