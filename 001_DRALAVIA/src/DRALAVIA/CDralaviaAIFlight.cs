/*
 * A flying enemy whose pause and resume act only on the CDralaviaPathMovement component, which
 * must be on the same object because neither method checks it for null. WalkPause saves that speed
 * and sets it to zero, and WalkResume restores it.
 */
using UnityEngine;

namespace DRALAVIA
{
    public class CDralaviaAIFlight : CDralaviaAIWalk
    {
        protected CDralaviaPathMovement m_PathMovement;

        protected override void Awake()
        {
            m_PathMovement = GetComponent<CDralaviaPathMovement>();

            base.Awake();
        }

        protected override void WalkPause()
        {
            if (m_walkPaused)
                return;

            m_walkPaused = true;
            m_savedSpeed = m_PathMovement.Speed;
            m_PathMovement.Speed = 0.0f;
        }

        protected override void WalkResume()
        {
            if (!m_walkPaused)
                return;

            m_PathMovement.Speed = m_savedSpeed;
            m_walkPaused = false;
        }
    }
}
