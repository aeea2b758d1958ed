using UnityEngine;

namespace DRALAVIA
{
    /// <summary>
    /// Sits on a zipline collider (layer 19) and gives the direction a ride along it takes.
    /// </summary>
    public class CDralaviaZipline : MonoBehaviour
    {
        public Vector2 Direction = Vector2.right;
    }
}
