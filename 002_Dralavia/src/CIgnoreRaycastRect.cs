/*
 * Limits raycast hits on a UI object to a screen-space rectangle. The rectangle is either computed
 * from an assigned RectTransform in Awake or whenever RectTransform is set, or assigned directly
 * through Rect. IsRaycastLocationValid then accepts a point only while RaycastEnabled is true and
 * the point lies inside that rectangle or OverrideRectTest is set.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class CIgnoreRaycastRect : MonoBehaviour, ICanvasRaycastFilter
{
    [SerializeField]
    private bool m_RaycastEnabled;
    [SerializeField]
    private bool m_OverrideRectTest;
    [SerializeField]
    private RectTransform m_RectTransform;
    private Rect m_Rect;

    public bool RaycastEnabled
    {
        get { return m_RaycastEnabled; }
        set { m_RaycastEnabled = value; }
    }
    public bool OverrideRectTest
    {
        get { return m_OverrideRectTest; }
        set { m_OverrideRectTest = value; }
    }

    public RectTransform RectTransform
    {
        get { return m_RectTransform; }
        set
        {
            m_RectTransform = value;
            Recalc();
        }
    }

    public Rect Rect
    {
        get { return m_Rect; }
        set
        {
            m_Rect = value;
            // The assert is here because Recalc overwrites m_Rect whenever a RectTransform is
            // present, so a rect set by hand would not last.
            CDralaviaDebug.Assert(m_RectTransform == null, "m_RectTransform need to be null if you want to set rect manually!");
        }
    }

    void Awake()
    {
        Recalc();
    }

    public void Recalc()
    {
        if (m_RectTransform != null)
        {
            m_Rect = ConstructHelper(m_RectTransform);
        }
    }

    /// <summary>
    /// Scales the local rect by the parent canvas scale factor and offsets it by the transform
    /// position, treating that position as screen pixels. For example, rect (-50, -25, 100, 50)
    /// with scale 2 at (400, 300) gives (300, 250, 200, 100).
    /// </summary>
    private static Rect ConstructHelper(RectTransform _Element)
    {
        Rect res = _Element.rect;

        Canvas canvas = _Element.GetComponentInParent<Canvas>();
        res.position *= canvas.scaleFactor;
        res.width *= canvas.scaleFactor;
        res.height *= canvas.scaleFactor;
        res.position += (Vector2)_Element.position;

        return res;
    }

    public bool IsRaycastLocationValid(Vector2 screenPoint, Camera eventCamera)
    {
        return (m_Rect.Contains(screenPoint) || m_OverrideRectTest) && m_RaycastEnabled;
    }
}
