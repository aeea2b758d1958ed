// Stands in for Unity's 3D Collider: the game only fetches it and reads its transform.
namespace UnityEngine
{
    public partial class Collider : Component
    {
    }
}
