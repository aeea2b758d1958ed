using UnityEngine;

/// <summary>
/// End of a shooter stage: when the shooter character flies into its trigger, the camera stops,
/// the player's input is taken away and the character flies out to the right at m_moveOutSpeed.
/// ResetLaunch undoes this when the player respawns.
/// </summary>
public class CDralaviaAlternativPattyLaunch : MonoBehaviour
{
    public static CDralaviaAlternativPattyLaunch Instance = null;

    public float m_moveOutSpeed = 10.0f;

    private CDralaviaCharacterControllerShooter m_shooter;

    void Awake()
    {
        Instance = this;
    }

    internal static void ResetInternal()
    {
        Instance = null;
    }

    void OnTriggerEnter2D(Collider2D _col)
    {
        CDralaviaCharacterControllerShooter shooter = _col.GetComponent<CDralaviaCharacterControllerShooter>();
        if (shooter == null || shooter.m_isLevelEnd)
        {
            return;
        }

        m_shooter = shooter;
        shooter.m_isLevelEnd = true;
        shooter.StopPlayInputs(true);
        if (shooter.m_regularCam)
        {
            shooter.m_regularCam.m_stopMove = true;
        }
    }

    public void ResetLaunch()
    {
        if (m_shooter == null)
        {
            return;
        }

        m_shooter.m_isLevelEnd = false;
        m_shooter.StopPlayInputs(false);
        m_shooter = null;
    }
}
