// Stands in for Unity's QualitySettings: the project's quality levels (the names the code picks) and the current one.
namespace UnityEngine
{
    public static partial class QualitySettings
    {
        static int s_Level;

        public static string[] names { get { return new[] { "MobileFast", "MobileSimple" }; } }

        public static int GetQualityLevel() { return s_Level; }
        public static void SetQualityLevel(int index) { s_Level = index; }

        internal static void ResetInternal() { s_Level = 0; }
    }
}
