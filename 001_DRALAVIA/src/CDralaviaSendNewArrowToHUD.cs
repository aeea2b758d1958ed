/*
 * Flies a particle effect in a straight line toward a target and, on arrival, spawns a burst
 * effect there under the HUD's arrow UI. Init aims the object, starts the motion and tints both
 * this effect and the burst with a material chosen by color. Update steps it forward until it is
 * within 0.1 units, then fires the burst once.
 */
using UnityEngine;
using DRALAVIA;

public class CDralaviaSendNewArrowToHUD : MonoBehaviour
{
    #region Enums
    public enum BurstColor
    {
        Green, Red, Blue, none
    }
    #endregion //Enums

    #region Variables   
    public GameObject   m_hudBurst;
    /// <summary>
    /// Indexed by color: Green 0, Red 1, Blue 2.
    /// </summary>
    public Material[]   m_sentMaterials;
    public float        m_speed = 1f;

    private bool        m_move;
    private Vector3     m_targetPos = Vector3.zero;
    private BurstColor  m_burstColor;
    #endregion //Variables

    #region initialisation
    public void Init(Vector3 _targetPos, BurstColor _burstColor)
    {
        m_targetPos     = _targetPos;
        m_move          = true;
        this.transform.LookAt(m_targetPos);
        m_burstColor    = _burstColor;

        // BurstColor.none leaves both materials unchanged. The material is set on m_hudBurst
        // itself, so each copy instantiated from it later carries that color.
        switch (m_burstColor)
        {
            case BurstColor.Green:
                this.GetComponent<ParticleSystemRenderer>().material = m_sentMaterials[0];
                m_hudBurst.GetComponent<ParticleSystemRenderer>().material = m_sentMaterials[0];
                break;
            case BurstColor.Red:
                this.GetComponent<ParticleSystemRenderer>().material = m_sentMaterials[1];
                m_hudBurst.GetComponent<ParticleSystemRenderer>().material = m_sentMaterials[1];
                break;
            case BurstColor.Blue:
                this.GetComponent<ParticleSystemRenderer>().material = m_sentMaterials[2];
                m_hudBurst.GetComponent<ParticleSystemRenderer>().material = m_sentMaterials[2];
                break;
        }
    }
    #endregion //initialisation

    #region Update
    void Update()
    {
        if (m_move)
        {
            if (Vector3.Distance(m_targetPos, this.transform.position) > 0.1f)
            {
                // Moves along its own forward axis, fixed once by LookAt in Init, at m_speed units
                // per second.
                this.transform.Translate(Vector3.forward * m_speed * Time.deltaTime);
            }
            else
            {
                m_move = false;

                GameObject hud = Instantiate(m_hudBurst, m_targetPos, Quaternion.identity);
                hud.transform.parent = CDralaviaGUIManager.GetInstance().ArrowUI.transform;
                hud.GetComponent<ParticleSystem>().Play();

                // The burst is removed after one second; this object only stops emitting and is
                // not destroyed here.
                Destroy(hud, 1f);

                this.GetComponent<ParticleSystem>().Stop();
            }

        }
    }
    #endregion //Update
}
