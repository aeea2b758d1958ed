// Stand-in for 2D ColliderGen's RuntimeAnimatedColliderSwitch (outside asset): the game only
// fetches it and switches it on and off.
using UnityEngine;

public partial class RuntimeAnimatedColliderSwitch : MonoBehaviour
{
}
