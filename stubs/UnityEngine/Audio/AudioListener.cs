// Stands in for Unity's AudioListener: the component, and the global volume and pause it keeps.
namespace UnityEngine
{
    public partial class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }

        internal static void ResetInternal()
        {
            volume = 1f;
            pause = false;
        }
    }
}
