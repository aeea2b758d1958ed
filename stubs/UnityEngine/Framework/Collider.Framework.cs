// Stands in for UnityEngine.Collider.bounds (read by CUnityUtils.HitTest). The stand-in's 3D
// colliders have no shape, so the bounds are an empty box at the object's position.
namespace UnityEngine
{
    public partial class Collider
    {
        public Bounds bounds
        {
            get { return new Bounds(transform.position, Vector3.zero); }
        }
    }
}
