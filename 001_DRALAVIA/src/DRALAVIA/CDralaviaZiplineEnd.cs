using UnityEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Marks the end of a zipline: touching it never starts a ride, and a ride that reaches it
    /// ends.
    /// </summary>
    public class CDralaviaZiplineEnd : MonoBehaviour
    {
    }
}
