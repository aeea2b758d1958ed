/*
 * Holds the full, half and empty health sprites and the renderers that display them; Start and
 * Update are empty virtual hooks.
 */
using UnityEngine;

namespace DRALAVIA
{
    public class CDralaviaUIHealth : MonoBehaviour
    {
        // Sprites
        public Sprite SpriteHealthFull;
        public Sprite SpriteHealthHalf;
        public Sprite SpriteHealthEmpty;
        public SpriteRenderer[] HealthSprites;
        // --- 

        protected virtual void Start()
        {
        }

        protected virtual void Update()
        {
        }
    }
}
