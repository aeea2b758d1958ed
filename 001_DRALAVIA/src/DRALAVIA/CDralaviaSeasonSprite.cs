using UnityEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Class that needs to attached to every SpriteRenderer that exists for both seasons.
    /// </summary>
    [ExecuteInEditMode]
    public class CDralaviaSeasonSprite : MonoBehaviour
    {
        /// <summary>
        /// Needs to set to the SpriteRenderer that exists for Both seasons.
        /// </summary>
        public SpriteRenderer SpriteRenderer;

        public Sprite SpriteSeasonStart;
        public Sprite SpriteSeasonSwitch;

        [HideInInspector]
        public SpriteRenderer SpriteRendererSeasonB;

        /// <summary>
        /// layer depth
        /// </summary>
        public int OrderInLayer;

        public void Awake()
        {
            if (SpriteRenderer == null)
            {
                SpriteRenderer = this.GetComponent<SpriteRenderer>();
            }
            // Falls back to the renderer's current sprite as the start-season sprite, without
            // overwriting one already assigned.
            if (SpriteSeasonStart == null && SpriteRenderer != null && SpriteRenderer.sprite != null)
            {
                SpriteSeasonStart = SpriteRenderer.sprite;
            }
        }
    }
}
