// Stands in for Unity's Gizmos: editor drawing, which draws nothing here.
namespace UnityEngine
{
    public static partial class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawLine(Vector3 from, Vector3 to) { }
        public static void DrawSphere(Vector3 center, float radius) { }

        internal static void ResetInternal() { color = Color.white; }
    }
}
