/*
 * Holds per-point fog settings, fade direction, distance and intensities, as inspector data
 * without any behaviour.
 */
using UnityEngine;
using MoreMountains.Tools;

namespace DRALAVIA
{
    public class CDralaviaFogPoint : MonoBehaviour
    {
        public enum FogFadeType
        {
            FadeIn, FadeOut
        }
        public FogFadeType fadeType;
        public float Distance;

        [ReadOnly]
        public float IntensityBefore;
        public float Intensity;

    }
}
