// Stands in for Unity's LayerMask: a bit mask of layers, and the layer names of the project's settings.
using System;

namespace UnityEngine
{
    public partial struct LayerMask
    {
        private int m_Mask;

        // The project's named layers (index = layer number); the game code names only these.
        private static readonly string[] s_LayerNames =
        {
            "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
            "Platforms", "Player", "Invisible", "OneWayPlatforms", "Projectiles", "Enemies", "", "Ladder",
            "PlayerProjectiles", "", "MovingPlatforms", "Zipline", "MovingOneWayPlatforms", "", "", "",
            "", "PlatformsB", "Camera_A", "Camera_B", "Enemies_A", "Enemies_B", "OneWayPlatformsB", "PlayerMelee",
        };

        public int value { get => m_Mask; set => m_Mask = value; }

        public static implicit operator int(LayerMask mask) => mask.m_Mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { m_Mask = intVal };

        public static int NameToLayer(string layerName)
        {
            if (string.IsNullOrEmpty(layerName)) return -1;
            return Array.IndexOf(s_LayerNames, layerName);
        }
    }
}
