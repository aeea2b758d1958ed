/*
 * The first collider carrying the spider's health component passes m_speed to the spider on its
 * parent; m_addSpeed then blocks repeats, and the component disables itself.
 */
using UnityEngine;

public class CDralaviaSpiderSpeedModification : MonoBehaviour
{
    public float m_speed;

    bool m_addSpeed;

    void OnTriggerEnter2D(Collider2D _col)
    {
        var spider = _col.GetComponent<CDralaviaHealtSpitefulSpider>();
        if (!m_addSpeed && spider)
        {
            m_addSpeed = true;
            _col.transform.parent.GetComponent<CDralaviaEnemySpitefulSpider>().SpeedModification(m_speed);

            this.enabled = false;
        }
    }
}
