/*
 * Edit-mode component that adds nothing to its pixel-perfect positioning base.
 */
using UnityEngine;
using CreativeSpore.SuperTilemapEditor;
using MoreMountains.CorgiEngine;

namespace DRALAVIA
{
    [ExecuteInEditMode]
    public class CDralaviaLevelSprite : CObjectPixelPerfectPositioning
    {
    }
}
