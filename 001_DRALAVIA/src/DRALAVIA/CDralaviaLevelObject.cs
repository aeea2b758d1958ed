/*
 * Component storing an object size and a level width, with no behavior.
 */
using UnityEngine;
using DRALAVIA;

namespace DRALAVIA
{
    public class CDralaviaLevelObject : MonoBehaviour
    {
        public Vector2 ObjectSize;
        public float LevelWidth;
    }
}
