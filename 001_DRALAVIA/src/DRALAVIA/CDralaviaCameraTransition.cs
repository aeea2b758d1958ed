using UnityEngine;
using CameraTransitions;

namespace DRALAVIA
{
    /**
     * Inherits the camera transition to only switch the given camera on or off.
     */
    public class CDralaviaCameraTransition : CameraTransitions.CameraTransition
    {
        /// <summary>
        /// Only the Camera component is toggled; its GameObject and other components stay active. A
        /// null camera is ignored.
        /// </summary>
        protected override void SetCameraActive(Camera _cam, bool _active)
        {
            // Regular disabler and activator doesn't work since we're dealing with multiple cameras and some might be controlled outside this script

            if (_cam == null)
                return;

            _cam.enabled = _active;
        }
    }
}
