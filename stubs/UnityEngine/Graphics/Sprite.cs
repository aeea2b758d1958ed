// Stands in for Unity's Sprite: a picture asset's name and extent (no pixels).
namespace UnityEngine
{
    public partial class Sprite : Object
    {
        [SerializeField] Rect m_Rect;
        [SerializeField] Vector2 m_Pivot;
        [SerializeField] float m_PixelsPerUnit = 100f;

        /// <summary>The sprite's extent in world units around its pivot.</summary>
        public Bounds bounds
        {
            get
            {
                Vector3 size = new Vector3(m_Rect.width / m_PixelsPerUnit, m_Rect.height / m_PixelsPerUnit, 0f);
                Vector3 center = new Vector3((0.5f - m_Pivot.x) * size.x, (0.5f - m_Pivot.y) * size.y, 0f);
                return new Bounds(center, size);
            }
        }

        /// <summary>Pivot is relative to the rect (0.5, 0.5 is its centre).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { m_Rect = rect, m_Pivot = pivot, m_PixelsPerUnit = pixelsPerUnit };
        }
    }
}
