using UnityEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Per-object twin of CCameraPixelPerfectPositioning: while the camera renders, the object
    /// sits on the pixel grid, and afterwards it goes back to its real position, so gameplay code
    /// never sees the snapped value. Works through the camera's CCameraEvents.
    /// </summary>
    [ExecuteInEditMode]
    public class CObjectPixelPerfectPositioning : MonoBehaviour
    {
        public float PixelsPerUnit = 32;

        private Vector3 m_OriginalPosition;
        private bool m_IsPixelCorrectedPosition;
        private CCameraEvents m_CameraEvents;

        protected void OnEnable()
        {
            m_CameraEvents = CCameraEvents.Instance;
            if (m_CameraEvents != null)
            {
                m_CameraEvents.OnPreRenderEvent += OnCameraPreRender;
                m_CameraEvents.OnPostRenderEvent += OnCameraPostRender;
            }
        }

        protected void OnDisable()
        {
            if (m_CameraEvents != null)
            {
                m_CameraEvents.OnPreRenderEvent -= OnCameraPreRender;
                m_CameraEvents.OnPostRenderEvent -= OnCameraPostRender;
                m_CameraEvents = null;
            }
        }

        private void OnCameraPreRender()
        {
            if (!CCameraPixelPerfectPositioning.TurnedOn)
                return;

            m_OriginalPosition = transform.position;
            Vector3 pixCorrectPos = m_OriginalPosition;
            // Truncates toward zero, as the camera does, so object and camera land on the same
            // grid.
            pixCorrectPos.x = (int)(pixCorrectPos.x * PixelsPerUnit) / PixelsPerUnit;
            pixCorrectPos.y = (int)(pixCorrectPos.y * PixelsPerUnit) / PixelsPerUnit;
            transform.position = pixCorrectPos;
            m_IsPixelCorrectedPosition = true;
        }

        private void OnCameraPostRender()
        {
            if (!m_IsPixelCorrectedPosition)
                return;

            m_IsPixelCorrectedPosition = false;
            transform.position = m_OriginalPosition;
        }
    }
}
