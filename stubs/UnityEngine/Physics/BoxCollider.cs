// Stands in for Unity's 3D BoxCollider: a box of a size around a centre, in the object's local units.
namespace UnityEngine
{
    public partial class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        internal override Vector3 LocalSize { get { return size; } }
        internal override Vector3 LocalCenter { get { return center; } }
    }
}
