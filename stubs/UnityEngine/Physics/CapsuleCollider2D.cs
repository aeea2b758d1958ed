// Stands in for Unity's CapsuleCollider2D (its bounds are those of its size box).
namespace UnityEngine
{
    public partial class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Vector2 LocalSize => size;
    }
}
