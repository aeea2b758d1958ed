// Stands in for Unity's CircleCollider2D (its bounds are the box around the circle).
namespace UnityEngine
{
    public partial class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;

        internal override Vector2 LocalSize => new Vector2(radius * 2f, radius * 2f);
    }
}
