using UnityEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Draws the low-resolution picture of the active season camera to the screen with point
    /// filtering, so every game pixel stays a sharp block. The camera manager points Texture and
    /// ActiveCamera at the camera that is shown after each season switch.
    /// </summary>
    public class CPixelPostProcessor : MonoBehaviour
    {
        public RenderTexture Texture;
        public Camera ActiveCamera;

        private Material m_CopyMaterial;

        void Awake()
        {
            m_CopyMaterial = new Material(Shader.Find("Unlit/Texture"));
        }

        void OnRenderImage(RenderTexture _source, RenderTexture _destination)
        {
            RenderTexture picture = Texture != null ? Texture : _source;
            picture.filterMode = FilterMode.Point;
            Graphics.Blit(picture, _destination, m_CopyMaterial);
        }
    }
}
