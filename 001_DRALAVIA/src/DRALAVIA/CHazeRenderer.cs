/*
 * Registers this haze sprite with the fog behaviour singleton on Awake and unregisters it on
 * destroy, in each case only if that singleton exists at the time. It also tracks whether any
 * camera currently sees the sprite.
 */
using UnityEngine;

namespace DRALAVIA
{
    [RequireComponent(typeof(SpriteRenderer))]
    class CHazeRenderer : MonoBehaviour
    {
        public Material HazeMaterial;

        [System.NonSerialized] public bool IsVisible;

        void Awake()
        {
            if (CFogBehaviour.Instance != null)
                CFogBehaviour.Instance.RegisterHazeRenderer(this);
        }

        void OnDestroy()
        {
            if (CFogBehaviour.Instance != null)
                CFogBehaviour.Instance.UnregisterHazeRenderer(this);
        }

        void OnBecameVisible()
        {
            IsVisible = true;
        }

        void OnBecameInvisible()
        {
            IsVisible = false;
        }
    }
}
