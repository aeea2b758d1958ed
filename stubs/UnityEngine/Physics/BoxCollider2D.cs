// Stands in for Unity's BoxCollider2D.
namespace UnityEngine
{
    public partial class BoxCollider2D : Collider2D
    {
        public Vector2 size = new Vector2(1f, 1f);

        internal override Vector2 LocalSize => size;
    }
}
