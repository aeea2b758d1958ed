using UnityEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Shakes its object by a random offset every frame while a shake is wanted, and puts it back
    /// where it was when the shake ends.
    /// </summary>
    public class CCameraShakeController : MonoBehaviour
    {
        /// <summary>
        /// Largest offset in units on each axis.
        /// </summary>
        public float ShakeIntensity = 0.1f;

        private bool m_WantsCameraShake;
        private Vector3 m_OriginalPosition;

        public void SetWantsCameraShake(bool _shake)
        {
            if (_shake == m_WantsCameraShake)
            {
                return;
            }

            m_WantsCameraShake = _shake;
            if (_shake)
            {
                m_OriginalPosition = transform.localPosition;
            }
            else
            {
                transform.localPosition = m_OriginalPosition;
            }
        }

        void LateUpdate()
        {
            if (!m_WantsCameraShake)
            {
                return;
            }

            Vector3 offset = new Vector3(Random.Range(-ShakeIntensity, ShakeIntensity), Random.Range(-ShakeIntensity, ShakeIntensity), 0f);
            transform.localPosition = m_OriginalPosition + offset;
        }
    }
}
