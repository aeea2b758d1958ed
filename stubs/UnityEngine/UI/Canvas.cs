// Stands in for Unity's Canvas: the root of a UI, its scale factor and camera.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public partial class Canvas : Behaviour
    {
        public float scaleFactor { get; set; } = 1f;
        public Camera worldCamera { get; set; }
    }
}
