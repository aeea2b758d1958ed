/*
 * A drag-and-drop list whose elements are clipped to a rectangle made of the list's area plus
 * padding on each side. Start builds the clip settings from the list's anchor, size and world
 * scale, and AppendElement applies them to each new element. A resolution change recomputes the
 * rectangle and applies it again to every element. AppendElement relies on Start having created
 * the settings first.
 */
using UnityEngine;

public class CClippedList<T> : CFixedDragAndDropList<T> where T : CGuiElement
{
    private CClippingSettings m_ClippingSettings = null;
    [SerializeField]
    private float m_VisiblePaddingLeft = 0.0f;
    [SerializeField]
    private float m_VisiblePaddingright = 0.0f;
    [SerializeField]
    private float m_VisiblePaddingTop = 0.0f;
    [SerializeField]
    private float m_VisiblePaddingBottom = 0.0f;

    public float VisiblePaddingLeft
    {
        get { return m_VisiblePaddingLeft; }
        set { m_VisiblePaddingLeft = value; SetDirty(); }
    }

    public float VisiblePaddingright
    {
        get { return m_VisiblePaddingright; }
        set { m_VisiblePaddingright = value; SetDirty(); }
    }

    public float VisiblePaddingTop
    {
        get { return m_VisiblePaddingTop; }
        set { m_VisiblePaddingTop = value; SetDirty(); }
    }

    public float VisiblePaddingBottom
    {
        get { return m_VisiblePaddingBottom; }
        set { m_VisiblePaddingBottom = value; SetDirty(); }
    }

    public override void Start()
    {
        base.Start();

        UpdateClipRect();
    }

    private void UpdateClipRect()
    {
        // The anchor offset plus the world position gives the centre of the list. Subtracting half
        // the scaled size moves it to the lower-left corner, e.g. centre x 10, width 4 and scale 2
        // give 6.
        Vector3 pos = GetRelativeAnchor();
        pos = pos + gameObject.transform.position;
        pos.x -= 0.5f * (Size.x) * gameObject.transform.lossyScale.x;
        pos.y -= 0.5f * (Size.y) * gameObject.transform.lossyScale.y;

        // Left and bottom padding shift the origin, and each pair of paddings adds to the width or
        // height, all multiplied by the world scale, e.g. left 1, right 2 and width 4 at scale 2
        // give origin 4 and width 14 from corner 6.
        Rect absClipRect = new Rect(pos.x - m_VisiblePaddingLeft * gameObject.transform.lossyScale.x, pos.y - m_VisiblePaddingBottom * gameObject.transform.lossyScale.y, 
                                                        (Size.x + m_VisiblePaddingLeft + m_VisiblePaddingright) * gameObject.transform.lossyScale.x, 
                                                        (Size.y + m_VisiblePaddingBottom + m_VisiblePaddingTop) * gameObject.transform.lossyScale.y);
        if (m_ClippingSettings == null)
        {
            CGuiScreen screen = this.GetScreen();
            m_ClippingSettings = new CClippingSettings(absClipRect, screen);
        }
        else
        {
            CGuiScreen screen = this.GetScreen();
            m_ClippingSettings.UpdateClipRect(absClipRect, screen);
        }
    }

    public void AppendElement(T element)
    {
        AppendElement(element, true);
    }

    public override void AppendElement(T element, bool _addLast)
    {
        if (element != null)
        {
            m_ClippingSettings.Apply(element.gameObject);
        }

        base.AppendElement(element, _addLast);
    }

    public override void OnResolutionChanged()
    {
        base.OnResolutionChanged();

        UpdateClipRect();

        foreach (T Element in m_Elements)
        {
            CGuiElement guiElement = Element as CGuiElement;

            m_ClippingSettings.Apply(guiElement.gameObject);
        }
    }

    public override void ScreenUpdate()
    {
        base.ScreenUpdate();
    }
}
