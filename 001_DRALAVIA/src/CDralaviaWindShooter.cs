using UnityEngine;

/// <summary>
/// Wind zone of the shooter stages: while the shooter character is inside, its height changes
/// by m_windFactor every frame (positive pushes up).
/// </summary>
public class CDralaviaWindShooter : MonoBehaviour
{
    public float m_windFactor = 0.02f;

    void OnTriggerEnter2D(Collider2D _col)
    {
        CDralaviaCharacterControllerShooter shooter = _col.GetComponent<CDralaviaCharacterControllerShooter>();
        if (shooter)
        {
            shooter.SetWind(m_windFactor);
        }
    }

    void OnTriggerExit2D(Collider2D _col)
    {
        CDralaviaCharacterControllerShooter shooter = _col.GetComponent<CDralaviaCharacterControllerShooter>();
        if (shooter)
        {
            shooter.SetWind(0.0f);
        }
    }
}
