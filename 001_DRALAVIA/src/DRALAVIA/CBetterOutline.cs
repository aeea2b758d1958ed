/*
 * UI mesh effect that draws an outline in the effect colour. It repeats the graphic's geometry
 * eight times, offset diagonally, vertically and horizontally by effectDistance, and keeps the
 * original mesh on top.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace DRALAVIA
{
    [AddComponentMenu("UI/Effects/BetterOutline", 15)]
    public class CBetterOutline : Shadow
    {
        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
                return;
            var output = ListPool<UIVertex>.Get();
            vh.GetUIVertexStream(output);
            int neededCapacity = output.Count * 5;
            if (output.Capacity < neededCapacity)
                output.Capacity = neededCapacity;

            int start = 0, end = output.Count;
            // Each call tints and shifts the block [start, Count) and appends an unshifted copy of
            // it. The list therefore grows by one block per call, and the original mesh stays as
            // the last block, drawn over the eight outline copies.
            ApplyShadowZeroAlloc(output, effectColor, start, output.Count, effectDistance.x, effectDistance.y);

            start = end;
            end = output.Count;
            ApplyShadowZeroAlloc(output, effectColor, start, output.Count, effectDistance.x, -effectDistance.y);

            start = end;
            end = output.Count;
            ApplyShadowZeroAlloc(output, effectColor, start, output.Count, -effectDistance.x, effectDistance.y);

            start = end;
            end = output.Count;
            ApplyShadowZeroAlloc(output, effectColor, start, output.Count, -effectDistance.x, -effectDistance.y);

            start = end;
            end = output.Count;
            ApplyShadowZeroAlloc(output, effectColor, start, output.Count, 0, effectDistance.y);

            start = end;
            end = output.Count;
            ApplyShadowZeroAlloc(output, effectColor, start, output.Count, 0, -effectDistance.y);

            start = end;
            end = output.Count;
            ApplyShadowZeroAlloc(output, effectColor, start, output.Count, effectDistance.x, 0);

            start = end;
            end = output.Count;
            ApplyShadowZeroAlloc(output, effectColor, start, output.Count, -effectDistance.x, 0);

            // The resulting stream, nine times the original vertex count, replaces the mesh, and
            // the list is returned to the pool.
            vh.Clear();
            vh.AddUIVertexTriangleStream(output);
            ListPool<UIVertex>.Release(output);
        }
    }
}
