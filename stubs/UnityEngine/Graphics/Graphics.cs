// Stands in for Unity's Graphics: the drawing calls, which draw nothing here.
namespace UnityEngine
{
    public static partial class Graphics
    {
        public static void Blit(Texture source, RenderTexture dest, Material mat) { }
        public static void DrawMesh(Mesh mesh, Matrix4x4 matrix, Material material, int layer) { }
    }
}
