// Stands in for Unity's RuntimeAnimatorController: an animator controller asset (no states are run).
namespace UnityEngine
{
    public partial class RuntimeAnimatorController : Object
    {
    }
}
