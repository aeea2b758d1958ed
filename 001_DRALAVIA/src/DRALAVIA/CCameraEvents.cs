using System;
using UnityEngine;

namespace DRALAVIA
{
    /**
     * Provides events for other code to use. Register with the OnPreRenderEvent and OnPostRenderEvent events
     * to be notified when this camera renders.
     */
    public class CCameraEvents : MonoBehaviour
    {
        public static CCameraEvents Instance { get; private set; }

        public event Action OnPreRenderEvent;
        public event Action OnPostRenderEvent;

        /// <summary>
        /// Instance is the most recently constructed component. Destroying any instance sets it to
        /// null.
        /// </summary>
        public CCameraEvents()
        {
            Instance = this;
        }

        private void OnDestroy()
        {
            Instance = null;
        }

        private void OnPreRender()
        {
            // These run only while this component sits on a camera that renders.
            if (OnPreRenderEvent != null)
                OnPreRenderEvent.Invoke();
        }

        private void OnPostRender()
        {
            if (OnPostRenderEvent != null)
                OnPostRenderEvent.Invoke();
        }
    }
}
