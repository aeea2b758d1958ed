using System.Collections.Generic;
using UnityEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Distance fog in front of the start camera: a sprite whose alpha is the fog intensity. Haze
    /// sprites register here and get their own material copy, whose alpha follows the fog while
    /// they are visible.
    /// </summary>
    class CFogBehaviour : MonoBehaviour
    {
        public static CFogBehaviour Instance = null;

        /// <summary>
        /// Fog alpha before the player has passed the first fog point.
        /// </summary>
        public float StartAlpha = 1.0f;

        public SpriteRenderer FogRenderer;

        private float m_Alpha;
        private List<CFogHazeInstance> m_HazeInstances = new List<CFogHazeInstance>();

        void Awake()
        {
            Instance = this;
            if (FogRenderer == null)
            {
                FogRenderer = GetComponent<SpriteRenderer>();
            }
            SetAlpha(StartAlpha);
        }

        internal static void ResetInternal()
        {
            Instance = null;
        }

        public float GetAlpha()
        {
            return m_Alpha;
        }

        public void SetAlpha(float _alpha)
        {
            m_Alpha = _alpha;
            if (FogRenderer != null)
            {
                Color color = FogRenderer.color;
                color.a = _alpha;
                FogRenderer.color = color;
            }
        }

        public void RegisterHazeRenderer(CHazeRenderer _renderer)
        {
            CFogHazeInstance haze = new CFogHazeInstance();
            haze.Renderer = _renderer;
            haze.SpriteRenderer = _renderer.GetComponent<SpriteRenderer>();
            if (_renderer.HazeMaterial != null)
            {
                haze.InstancedMaterial = new Material(_renderer.HazeMaterial);
                haze.SpriteRenderer.material = haze.InstancedMaterial;
            }
            m_HazeInstances.Add(haze);
        }

        public void UnregisterHazeRenderer(CHazeRenderer _renderer)
        {
            for (int i = m_HazeInstances.Count - 1; i >= 0; i--)
            {
                if (m_HazeInstances[i].Renderer == _renderer)
                {
                    if (m_HazeInstances[i].InstancedMaterial != null)
                    {
                        Destroy(m_HazeInstances[i].InstancedMaterial);
                    }
                    m_HazeInstances.RemoveAt(i);
                }
            }
        }

        /// <summary>
        /// Only visible haze is updated; hidden haze catches up when it becomes visible.
        /// </summary>
        void LateUpdate()
        {
            foreach (CFogHazeInstance haze in m_HazeInstances)
            {
                if (haze.Renderer.IsVisible && haze.InstancedMaterial != null)
                {
                    Color color = haze.InstancedMaterial.color;
                    color.a = m_Alpha;
                    haze.InstancedMaterial.color = color;
                }
            }
        }
    }
}
