/*
 * Snaps a camera to the pixel grid only for rendering. OnPreRender saves the real position and
 * moves the camera to PixelCorrectedPosition, and OnPostRender puts it back, so other code keeps
 * seeing the unsnapped position. The static TurnedOn switch disables this for every instance, and
 * EveryFrame disables it for one camera.
 */
using UnityEngine;

namespace DRALAVIA
{
    [ExecuteInEditMode]
    public class CCameraPixelPerfectPositioning : MonoBehaviour
    {
        public static bool TurnedOn = false;

        protected int Width;
        protected int Height;

        Vector3 originalPosition;

        public bool IsPixelCorrectedPosition { get; private set; }
        /// <summary>
        /// During rendering, transform.position holds the snapped value, so this returns the saved
        /// position instead.
        /// </summary>
        public Vector3 ActualCameraPosition { get { return IsPixelCorrectedPosition ? originalPosition : transform.position; } }
        public Vector3 PixelCorrectedPosition
        {
            get
            {
                if (!TurnedOn)
                    return transform.position;
                Vector3 pixCorrectCamPos = transform.position;
                // Truncates toward zero to a whole pixel. With 32 pixels per unit, x = 1.30
                // becomes 41.6, then 41, then 1.28125. A negative x = -1.30 becomes -1.28125.
                pixCorrectCamPos.x = (int)(pixCorrectCamPos.x * PixelsPerUnit) / PixelsPerUnit;
                pixCorrectCamPos.y = (int)(pixCorrectCamPos.y * PixelsPerUnit) / PixelsPerUnit;

                float pixUnit = 1f / PixelsPerUnit * 0.5f;
                Vector3 shiftX = new Vector3(pixUnit, 0, 0);
                Vector3 shiftY = new Vector3(0, pixUnit, 0);

                // With an odd Width, the position moves half a pixel (0.015625 at 32 per unit)
                // toward whichever side is nearer the real position. For x = 1.30, 1.296875 is
                // chosen over 1.265625.
                if (Width % 2 == 1)
                {
                    if ((transform.position - (pixCorrectCamPos + shiftX)).sqrMagnitude <
                        (transform.position - (pixCorrectCamPos - shiftX)).sqrMagnitude)
                        pixCorrectCamPos += shiftX;
                    else
                        pixCorrectCamPos -= shiftX;
                }

                if (Height % 2 == 1)
                {
                    if ((transform.position - (pixCorrectCamPos + shiftY)).sqrMagnitude <
                        (transform.position - (pixCorrectCamPos - shiftY)).sqrMagnitude)
                        pixCorrectCamPos += shiftY;
                    else
                        pixCorrectCamPos -= shiftY;
                }
                return pixCorrectCamPos;
            }
        }

        public bool EveryFrame = true;

        public float PixelsPerUnit = 32;

        protected void OnPreRender()
        {
            if (!TurnedOn)
                return;
            if (EveryFrame)
            {
                originalPosition = transform.position;
                transform.position = PixelCorrectedPosition;
                IsPixelCorrectedPosition = true;
            }
        }

        protected void OnPostRender()
        {
            if (!TurnedOn)
                return;
            if (EveryFrame)
            {
                IsPixelCorrectedPosition = false;
                transform.position = originalPosition;
            }
        }
    }
}
