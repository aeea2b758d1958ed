/*
 * Lets a UI object turn its raycast hits on or off: the canvas raycaster calls
 * IsRaycastLocationValid, which returns only the serialized flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CIgnoreRaycast : MonoBehaviour, ICanvasRaycastFilter
{
    [SerializeField]
    private bool m_RaycastEnabled;

    public bool RaycastEnabled { get { return m_RaycastEnabled; } set { m_RaycastEnabled = value; } }

    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        return m_RaycastEnabled;
    }
}
