// Stands in for UnityEngine.Collider.bounds (read by CUnityUtils.HitTest): the box around the collider's
// shape in world units; a collider without a shape has an empty box at the object's position.
namespace UnityEngine
{
    public partial class Collider
    {
        public Bounds bounds
        {
            get
            {
                Vector3 size = Vector3.Scale(LocalSize, transform.lossyScale);
                return new Bounds(transform.TransformPoint(LocalCenter), new Vector3(System.Math.Abs(size.x), System.Math.Abs(size.y), System.Math.Abs(size.z)));
            }
        }

        // The shape's size and centre in the object's local units (none for a collider without a shape).
        internal virtual Vector3 LocalSize { get { return Vector3.zero; } }
        internal virtual Vector3 LocalCenter { get { return Vector3.zero; } }
    }
}
