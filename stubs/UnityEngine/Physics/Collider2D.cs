// Stands in for Unity's Collider2D: a 2D shape; the stand-in physics uses its axis-aligned bounds.
using System;

namespace UnityEngine
{
    public partial class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;

        // The shape's size and centre in the object's local units (before its scale).
        internal virtual Vector2 LocalSize => Vector2.zero;
        internal virtual Vector2 LocalCenter => offset;

        public Bounds bounds
        {
            get
            {
                Vector3 p = transform.position, s = transform.lossyScale;
                Vector2 c = LocalCenter, size = LocalSize;
                return new Bounds(new Vector3(p.x + c.x * s.x, p.y + c.y * s.y, p.z),
                    new Vector3(Math.Abs(size.x * s.x), Math.Abs(size.y * s.y), 0f));
            }
        }

        // Unity's attachedRigidbody: the body on this object or the nearest parent.
        internal Rigidbody2D Body => GetComponentInParent<Rigidbody2D>();
    }
}
