// Stands in for Unity's RaycastHit2D: what a 2D ray query hit; false when it hit nothing.
namespace UnityEngine
{
    public partial struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public Vector2 normal { get; internal set; }
        public float distance { get; internal set; }
        public Transform transform => collider != null ? collider.transform : null;

        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }
}
