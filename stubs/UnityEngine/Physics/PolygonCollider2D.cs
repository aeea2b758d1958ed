// Stands in for Unity's PolygonCollider2D (its bounds are the box around its points).
namespace UnityEngine
{
    public partial class PolygonCollider2D : Collider2D
    {
        public Vector2[] points = new Vector2[0];

        internal override Vector2 LocalSize => Max - Min;
        internal override Vector2 LocalCenter => offset + (Min + Max) * 0.5f;

        private Vector2 Min => Corner(-1f);
        private Vector2 Max => Corner(1f);

        private Vector2 Corner(float sign)
        {
            if (points.Length == 0) return Vector2.zero;
            Vector2 r = points[0];
            foreach (Vector2 p in points)
            {
                if (p.x * sign > r.x * sign) r.x = p.x;
                if (p.y * sign > r.y * sign) r.y = p.y;
            }
            return r;
        }
    }
}
