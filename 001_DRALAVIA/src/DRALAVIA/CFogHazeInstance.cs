/*
 * Groups a haze renderer with its sprite renderer and its instanced material.
 */
using UnityEngine;

namespace DRALAVIA
{
    class CFogHazeInstance
    {
        public CHazeRenderer Renderer;
        public SpriteRenderer SpriteRenderer;
        public Material InstancedMaterial;
    }
}
