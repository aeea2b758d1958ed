// Stands in for Unity's Collision2D: the other side of a contact, passed to OnCollision*2D.
namespace UnityEngine
{
    public partial class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
    }
}
