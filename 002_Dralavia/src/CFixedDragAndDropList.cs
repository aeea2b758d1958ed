/*
 * Lays out a list of GUI elements as a grid split into fixed-size pages. The user can reorder
 * elements by dragging one onto another, and can page through them either in discrete animated
 * steps or by continuous swiping. Each ScreenUpdate runs drag handling, then either pulls the
 * current page back into range or advances the swipe state machine; these steps mostly change
 * state and call SetDirty. ScreenPostUpdate then, when dirty and rendered, calls RefreshList to
 * reposition the elements and showPage to update the page indicators. The swipe distance,
 * animation offset and current page are read and written by the layout, paging and arrow-button
 * code alike.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using ValnoVex.Common.Utility;

public class CFixedDragAndDropList<T> : CGuiElement where T : CGuiElement
{
    /// <summary>
    /// When false, DragUpdate returns at once, so no element can be picked up or reordered; swiping
    /// is not affected.
    /// </summary>
    [SerializeField]
    private bool m_bDragDropEnabled = true;

    /// <summary>
    /// Elements in display order. An element's index decides its page and grid cell, and the first
    /// element's size is used as the cell size for the whole layout.
    /// </summary>
    protected CDralaviaLinkedList<T> m_Elements = new CDralaviaLinkedList<T>();
    /// <summary>
    /// Distance still to travel in the running page animation; RefreshList eases it toward zero
    /// while m_AnimationTime runs.
    /// </summary>
    private Vector2 m_AnimationOffset;
    /// <summary>
    /// Seconds since the page animation started, or -1 when none runs; any value of 0 or more makes
    /// ScreenPostUpdate dirty the list every frame.
    /// </summary>
    private float m_AnimationTime = -1;

    [SerializeField]
    private float m_PageAnimationDuration = 1;

    [SerializeField]
    private float m_PagePadding;

    /// <summary>
    /// Columns per row in horizontal mode, raised to 1 by RefreshList if below 1; in vertical mode
    /// it scales the page step instead.
    /// </summary>
    [SerializeField]
    private int m_iNumElementsHorizontal;

    /// <summary>
    /// Spacing added to each cell's width in horizontal mode and to its height in vertical mode, in
    /// layout, page size and swipe limits.
    /// </summary>
    [SerializeField]
    private float m_fHorizontalFillPadding;

    [SerializeField]
    public bool m_bIsVertical = false;

    /// <summary>
    /// Rows visible at once in vertical mode; used for the vertical swipe limit and the right
    /// arrow's visibility.
    /// </summary>
    [SerializeField]
    private int m_iNumVerticalElementsShown = 0;

    /// <summary>
    /// Seconds a dragged element must hover over an arrow button before the page flips.
    /// </summary>
    [SerializeField]
    private float m_DragPageButtonTime = 1;
    /// <summary>
    /// Hover time gathered over an arrow during a drag; reset on a page flip and on release.
    /// </summary>
    private float m_DragPageButtonElapsedTime;
    /// <summary>
    /// Set on the first frame a drag hovers the left arrow; time only starts counting on the frames
    /// after that.
    /// </summary>
    private bool m_bHitLeftButton = false;
    private bool m_bHitRightButton = false;
    /// <summary>
    /// Invoked through UpdateElement with each element and its list index every time RefreshList
    /// lays that element out.
    /// </summary>
    public CDralaviaGenericDelegate<Action<T, int>> ElementUpdated;
    [SerializeField]
    private GameObject m_ArrowLeftGameObject = null;
    [SerializeField]
    private GameObject m_ArrowRightGameObject = null;

    /// The button for scrolling down/left
    [SerializeField]
    private CGuiButton m_ButtonArrowLeft;
    /// The button for scrolling up/right
    [SerializeField]
    private CGuiButton m_ButtonArrowRight;

    /// <summary>
    /// Parent transform for the page indicator objects created by showPage; needed whenever a
    /// prefab is set.
    /// </summary>
    [SerializeField]
    private CGuiElement m_CurPageRoot;
    /// <summary>
    /// Distance between adjacent page indicators.
    /// </summary>
    [SerializeField]
    private float m_CurPageOffset;
    /// <summary>
    /// Instantiated once per page by showPage; when null, no indicators are created.
    /// </summary>
    [SerializeField]
    private GameObject m_CurPagePrefab;

    /// <summary>
    /// Used as a divisor in all page arithmetic, so it must be above zero.
    /// </summary>
    [SerializeField]
    private int m_NumElementsPerPage; // The elements shown per page

    /// <summary>
    /// Zero-based page shown in non-swipe mode; StartActivePos and EndActivePos derive from it.
    /// </summary>
    private int m_CurrentPage;

    /// <summary>
    /// Element picked up by the current press, or null when no drag is in progress.
    /// </summary>
    protected T m_DraggingElement = null;
    /// <summary>
    /// Most recent element, other than the dragged one, that the pointer passed over during a drag;
    /// it is not cleared on release.
    /// </summary>
    protected T m_CurrentHoveringElement = null;
    public virtual T CurrentHoveringElement { get { return m_CurrentHoveringElement; } set { m_CurrentHoveringElement = value; } }
    /// <summary>
    /// Previous hover target, updated only when the hover target changes to a different element.
    /// </summary>
    protected T m_LastHoveringElement = null;
    public virtual T LastHoveringElement { get { return m_LastHoveringElement; } set { m_LastHoveringElement = value; } }
    /// <summary>
    /// Offset from pointer to dragged element, kept so the element does not jump onto the pointer;
    /// its z also carries DraggingElementZOffset.
    /// </summary>
    protected Vector3 m_DraggingElementOffset = Vector3.zero;
    /// <summary>
    /// Pointer position from the last frame Fire1 was held; the drop test uses it because on the
    /// release frame the button is no longer held.
    /// </summary>
    protected Vector3 m_LastMousePos = Vector3.zero;
    /// <summary>
    /// Used to give the dragging element an offset in z direction while it's being dragged
    /// </summary>
    [SerializeField]
    private float m_DraggingElementZOffset;

    [SerializeField]
    private float m_PaddingVertical = 0;

    [SerializeField]
    private float m_PaddingHorizontal = 0;

    /// <summary>
    /// Set by SetDirty; ScreenPostUpdate relays out only while it is true and clears it afterwards.
    /// </summary>
    private bool m_Dirty = true;

    /// <summary>
    /// Local z given to each element when it is appended; later layout keeps it.
    /// </summary>
    [SerializeField]
    private float m_ChildElementZOffset = -25f;

    /// <summary>
    /// Alignment of the block of elements inside the list's rect, read by GetStartPos and
    /// RefreshList.
    /// </summary>
    [SerializeField]
    private CGuiElement.EAlignH m_ElementHorizontalAlignment = EAlignH.Center;

    [SerializeField]
    private CGuiElement.EAlignV m_ElementVerticalAlignment = EAlignV.Center;

    /// <summary>
    /// Returns the live list, so editing it directly does not call SetDirty; the layout catches up
    /// at the next dirtying call.
    /// </summary>
    public CDralaviaLinkedList<T> Elements
    {
        get { return m_Elements; }
    }

    /// <summary>
    /// Extra gap between consecutive pages when RefreshList offsets elements by page.
    /// </summary>
    public float PagePadding
    {
        get { return m_PagePadding; }
        set { m_PagePadding = value; SetDirty(); }
    }

    public float DragPageButtonTime
    {
        get { return m_DragPageButtonTime; }
        set { m_DragPageButtonTime = value; SetDirty(); }
    }
    
	public int NumElementsHorizontal
	{
	    get { return m_iNumElementsHorizontal; }
        set { m_iNumElementsHorizontal = value; SetDirty(); }
	}

    /// <summary>
    /// Unlike most layout setters here, this one does not call SetDirty.
    /// </summary>
    public float HorizontalFillPadding
    {
        get { return m_fHorizontalFillPadding; }
        set { m_fHorizontalFillPadding = value; }
    }

    /// <summary>
    /// Is the control showing multiple pages?
    /// </summary>
    public bool IsMultiPage
    {
        get
        {
            // Example: 9 elements at 4 per page gives true; exactly 4 gives false.
            return Elements.Count > NumElementsPerPage;
        }
    }

    public bool IsVertical
    {
        get { return m_bIsVertical; }
        set { m_bIsVertical = value; }
    }

    public int NumVerticalElementsShown
    {
        get { return m_iNumVerticalElementsShown; }
        set {
            // Accepts only values that cover at least one full page; otherwise the old value
            // stays, except that an unset 0 falls back to NumElementsPerPage. With 4 per page,
            // setting 2 leaves 6 unchanged but turns 0 into 4.
            if (value > 0 && value >= NumElementsPerPage)
            {
                m_iNumVerticalElementsShown = value;
            }
            else if (m_iNumVerticalElementsShown == 0)
            {
                m_iNumVerticalElementsShown = NumElementsPerPage;
            }
        }
    }

    /// <summary>
    /// Raised when an element is picked up.
    /// </summary>
    private event Action<T> ElementStartDragging;
    /// <summary>
    /// Raised on release with the dragged element and the element it was inserted before, or null
    /// when it was dropped on no valid target.
    /// </summary>
    private event Action<T, T> ElementStopDragging;

    public void AddElementStartDragging(Action<T> _Listener)
    {
        //Remove and then add to make sure not added more than oce 
        ElementStartDragging -= _Listener;
        ElementStartDragging += _Listener;
    }
    public void RemoveElementStartDragging(Action<T> _Listener)
    {
        ElementStartDragging -= _Listener;
    }
    public void AddElementStopDragging(Action<T, T> _Listener)
    {
        //Remove and then add to make sure not added more than oce 
        ElementStopDragging -= _Listener;
        ElementStopDragging += _Listener;
    }
    public void RemoveElementStopDragging(Action<T, T> _Listener)
    {
        ElementStopDragging -= _Listener;
    }

    public CGuiButton ButtonArrowLeft
    {
        get { return m_ButtonArrowLeft; }
        set { m_ButtonArrowLeft = value; }
    }

    public CGuiButton ButtonArrowRight
    {
        get { return m_ButtonArrowRight; }
        set { m_ButtonArrowRight = value; }
    }

    public CGuiElement CurPageRoot
    {
        get { return m_CurPageRoot; }
        set { m_CurPageRoot = value; }
    }
    public float CurPageOffset
    {
        get { return m_CurPageOffset; }
        set { m_CurPageOffset = value; }
    }
    public GameObject CurPagePrefab
    {
        get { return m_CurPagePrefab; }
        set { m_CurPagePrefab = value; }
    }

    public int NumElementsPerPage
    {
        get { return m_NumElementsPerPage; }
        set { m_NumElementsPerPage = value; SetDirty(); }
    }

    public int CurrentPage { get { return m_CurrentPage; } }

    public float PaddingVertical
    {
        get { return m_PaddingVertical; }
        set { m_PaddingVertical = value; SetDirty(); }
    }
    public float PaddingHorizontal
    {
        get { return m_PaddingHorizontal; }
        set { m_PaddingHorizontal = value; SetDirty(); }
    }

    public CGuiElement.EAlignH HorizontalAlignment
    {
        get { return m_ElementHorizontalAlignment; }
        set { m_ElementHorizontalAlignment = value; SetDirty(); }
    }

    public CGuiElement.EAlignV VerticalAlignment
    {
        get { return m_ElementVerticalAlignment; }
        set { m_ElementVerticalAlignment = value; SetDirty(); }
    }

    public float DraggingElementZOffset
    {
        get { return m_DraggingElementZOffset; }
        set { m_DraggingElementZOffset = value; SetDirty(); }
    }
    public GameObject ArrowRight
    {
        get { return m_ArrowRightGameObject; }
    }

    public GameObject ArrowLeft
    {
        get { return m_ArrowLeftGameObject; }
    }

    public bool DragDropEnabled
    {
        get { return m_bDragDropEnabled; }
        set { m_bDragDropEnabled = value; }
    }

    /// <summary>
    /// Index of the first element on the current page; page 2 at 4 per page gives 8.
    /// </summary>
    public int StartActivePos
    {
        get { return m_CurrentPage * NumElementsPerPage; }
    }

    /// <summary>
    /// Exclusive end index, so page 2 at 4 per page covers indices 8 to 11.
    /// </summary>
    public int EndActivePos
    {
        get { return StartActivePos + NumElementsPerPage; }
    }

    public float ChildElementZOffset
    {
        get { return m_ChildElementZOffset; }
        set { m_ChildElementZOffset = value; }
    }
    /// <summary>
    /// Same field as HorizontalAlignment, but this setter does not call SetDirty.
    /// </summary>
    public CGuiElement.EAlignH ElementHorizontalAlignment
    {
        get { return m_ElementHorizontalAlignment; }
        set { m_ElementHorizontalAlignment = value; }
    }
    /// <summary>
    /// Same field as VerticalAlignment, but this setter does not call SetDirty.
    /// </summary>
    public CGuiElement.EAlignV ElementVerticalAlignment
    {
        get { return m_ElementVerticalAlignment; }
        set { m_ElementVerticalAlignment = value; }
    }

    /// <summary>
    /// Set by SetArrowButtons(false); while true, UpdateArrowButtonVisibility leaves both arrows
    /// untouched.
    /// </summary>
    protected bool m_bHideArrowButtons = false;

    /// <summary>
    /// Falls back to the CGuiButton on each arrow GameObject only when no button was assigned
    /// directly.
    /// </summary>
    public override void Start()
    {
        base.Start();

        if (m_ArrowLeftGameObject && m_ButtonArrowLeft == null)
        {
            m_ButtonArrowLeft = m_ArrowLeftGameObject.GetComponent<CGuiButton>();
        }

        if (m_ArrowRightGameObject && m_ButtonArrowRight == null)
        {
            m_ButtonArrowRight = m_ArrowRightGameObject.GetComponent<CGuiButton>();
        }
    }

    public override void ScreenUpdate()
    {
        base.ScreenUpdate();

        DragUpdate();

        // In non-swipe mode, if removals left the current page past the last one, it steps back
        // one page per frame; swipe mode runs the swipe state machine instead.
        if (m_SwipeEnabled == false)
        {
            // Last page index; 5 elements at 4 per page gives (5-1)/4 = 1, so page 2 is
            // decremented. An empty list gives -1/4 = 0, since C# integer division truncates
            // toward zero.
            int NumPages = (m_Elements.Count - 1) / m_NumElementsPerPage;
            if (m_CurrentPage > NumPages)
            {
                DecrementPage();
            }
        }
        else
        {
            SwipeUpdate();
        }
    }

    public override void ScreenPostUpdate(CGuiElement _Parent)
    {
        base.ScreenPostUpdate(_Parent);
        // While a page animation runs, the list is dirtied every frame so RefreshList can advance
        // the animation.
        if (m_AnimationTime >= 0)
        {
            SetDirty();
        }
        // Layout is skipped while the list is not rendered, and m_Dirty stays set, so the layout
        // runs once the list is shown again.
        if (m_Dirty && RenderActive)
        {
            RefreshList();
            showPage();
            m_Dirty = false;
        }
    }

    /// <summary>
    /// Driven by Fire1 in three phases. On a press inside the list it picks the element under the
    /// pointer. While the button is held it moves that element, tracks hover targets and flips
    /// pages when an arrow is hovered long enough. On release it reinserts the element before the
    /// one under the last pointer position on the current page.
    /// </summary>
    private void DragUpdate()
    {
        if (m_bDragDropEnabled == false)
        {
            return;
        }

        //Check if dragging is going on
        if (Input.GetButtonDown("Fire1") &&
            HitTest(Input.mousePosition)) //Not testing against the new vector3 worldpos'd positions - works with xml, lists etc
        {
            // Every element is tested without breaking, so where hit areas overlap, the last hit
            // element in list order becomes the dragged one.
            foreach (var element in m_Elements)
            {
                Vector3 pos = Input.mousePosition;
                if (element.HitTest(pos))
                {
                    m_DraggingElement = element;
                    // Input.mousePosition has z 0, so the offset's z starts as the element's world
                    // z; the drag z offset is then added on top to lift it while dragged.
                    m_DraggingElementOffset = element.transform.position - pos;
                    TriggerOnElementStartDragging(element);

                    m_DraggingElementOffset.z += DraggingElementZOffset;
                    m_LastMousePos = pos;
                }
            }
        }

        if (Input.GetButton("Fire1"))
        {
            Vector3 pos = Input.mousePosition;
            if (m_DraggingElement != null)
            {
                // The element follows the pointer while keeping its pick-up offset.
                m_DraggingElement.transform.position = pos + m_DraggingElementOffset;
                foreach (var element in m_Elements)
                {
                    // Skips the current hover target, so LastHoveringElement changes only when the
                    // pointer moves onto a different element.
                    if (element != m_DraggingElement
                        && element != CurrentHoveringElement
                        && element.HitTest(pos))
                    {
                        if (CurrentHoveringElement != LastHoveringElement)
                        {
                            LastHoveringElement = CurrentHoveringElement;
                        }

                        CurrentHoveringElement = element;
                        break;
                    }
                }

                // Over an arrow, the first frame only arms the flag. Later frames add frame time,
                // and once that exceeds DragPageButtonTime the page flips and the flag clears, so
                // every further flip needs another full wait.
                if (m_ButtonArrowLeft!=null && m_ButtonArrowLeft.HitTest(pos))
                {
                    if (m_bHitLeftButton)
                    {
                        m_DragPageButtonElapsedTime += Time.deltaTime;
                        if (m_DragPageButtonElapsedTime > m_DragPageButtonTime)
                        {
                            DecrementPage();
                            CDralaviaDebug.Log("PageDecrementedAction");
                            m_DragPageButtonElapsedTime = 0;
                            m_bHitLeftButton = false;
                        }
                    }
                    else
                    {
                        m_bHitLeftButton = true;
                        CDralaviaDebug.Log("HitLeftButton");
                    }
                }
                else if (m_ButtonArrowRight!=null && m_ButtonArrowRight.HitTest(pos))
                {
                    if (m_bHitRightButton)
                    {
                        m_DragPageButtonElapsedTime += Time.deltaTime;
                        if (m_DragPageButtonElapsedTime > m_DragPageButtonTime)
                        {
                            IncrementPage();
                            m_DragPageButtonElapsedTime = 0;
                            m_bHitRightButton = false;
                        }
                    }
                    else
                    {
                        m_bHitRightButton = true;
                    }
                }
            }
            // Kept for the drop test on the release frame.
            m_LastMousePos = pos;
        }
        else
        {
            // This branch runs on every frame without Fire1 held, so it only acts when a drag was
            // in progress.
            if (m_DraggingElement != null)
            {
                m_bHitLeftButton = false;
                m_bHitRightButton = false;

                CDralaviaDebug.Log("Reset");
                m_DragPageButtonElapsedTime = 0f;

                bool _bReinserted = false;
                int _iIndex = 0;
                foreach (var element in m_Elements)
                {
                    // A drop target must lie in the current page's index range, so elements on
                    // other pages cannot be targets even if they overlap the pointer. Page 1 at 4
                    // per page accepts indices 4 to 7.
                    if (element != m_DraggingElement && element.HitTest(m_LastMousePos) && _iIndex>=(m_CurrentPage*m_NumElementsPerPage) && _iIndex<(m_CurrentPage*m_NumElementsPerPage+m_NumElementsPerPage))
                    {
                        // The order is changed before listeners are told, so they see the new
                        // order.
                        InsertBefore(m_DraggingElement, element);
                        TriggerOnElementStopDragging(m_DraggingElement, element);
                        _bReinserted = true;
                        break;
                    }
                    _iIndex++;
                }

                // Dropping outside a valid target leaves the order unchanged, and listeners get
                // null as the target.
                if (!_bReinserted)
                {
                    TriggerOnElementStopDragging(m_DraggingElement, null);
                }

                // Removes the drag z lift in local space; RefreshList then keeps this z because it
                // reuses each element's current local z.
                Vector3 pos = m_DraggingElement.transform.localPosition;
                pos.z -= DraggingElementZOffset;
                m_DraggingElement.transform.localPosition = pos;

                // Dirtying sends the element back to its grid cell on the next post-update.
                SetDirty();
                m_DraggingElement = null;
            }
        }
    }

    /// <summary>
    /// Shows or hides the arrow buttons. When shown, their visibility depends on the current page and the number of pages.
    /// </summary>
    public void SetArrowButtons(bool _active)
    {
        m_bHideArrowButtons = !_active;
        if (m_bHideArrowButtons == false)
        {
            UpdateArrowButtonVisibility();
        }
        else
        {
            // Hidden arrows are both disabled and not rendered.
            if (m_ButtonArrowLeft)
            {
                m_ButtonArrowLeft.Enabled = false;
                m_ButtonArrowLeft.RenderActive = false;
            }
            if (m_ButtonArrowRight)
            {
                m_ButtonArrowRight.Enabled = false;
                m_ButtonArrowRight.RenderActive = false;
            }
        }
    }

    /// <summary>
    /// Set the visibility of the arrow buttons.
    /// </summary>
    public void UpdateArrowButtonVisibility()
    {
        if (m_bHideArrowButtons == true)
            return;

        // Arrows only appear when there are more elements than fit on one page.
        bool _MultiPage = true;
        if ((m_Elements == null) || (m_Elements.Count <= NumElementsPerPage))
        {
            _MultiPage = false;
        }

        int currentPage;

        // In swipe mode the page comes from the swipe distance. The left arrow uses the rounded-up
        // page, so a list scrolled 0.3 pages already shows it; the right arrow uses the
        // rounded-down page.
        if (!m_SwipeEnabled)
        {
            currentPage = CurrentPage;
        }
        else
        {
            currentPage = CalcCurrentPage(false);
        }

        if (m_ButtonArrowLeft)
        {
            bool _active = currentPage > 0 && _MultiPage;
            m_ButtonArrowLeft.Enabled = _active;
            m_ButtonArrowLeft.RenderActive = _active;
        }

        if (m_ButtonArrowRight)
        {
            if (m_SwipeEnabled)
            {
                currentPage = CalcCurrentPage(true);
            }

            bool _active;
            if (!IsVertical)
            {
                _active = currentPage < GetMaxPage();
            }
            else
            {
                // Counts scroll steps beyond the visible rows. With 10 elements, 4 per page and 6
                // shown, 10-1-(6-4) = 7 and 7/4 = 1, so the right arrow shows only on page 0.
                int iticksVertical = (m_Elements.Count - 1 - (NumVerticalElementsShown - m_NumElementsPerPage));

                _active = currentPage < (iticksVertical / m_NumElementsPerPage);
            }

            m_ButtonArrowRight.Enabled = _active && _MultiPage;
            m_ButtonArrowRight.RenderActive = _active && _MultiPage;
        }
    }

    /// <summary>
    /// Rebuilds every element's local position from scratch. It sums a start corner from
    /// GetStartPos plus padding, a running cell position within the page, an offset for the
    /// element's page relative to the current page, the element's own alignment, and the animation
    /// or swipe offset. It also enables only current-page elements when not swiping and raises
    /// ElementUpdated per element.
    /// </summary>
    protected virtual void RefreshList()
    {
        UpdateArrowButtonVisibility();

        // Nothing is laid out for an empty list, since all spacing comes from the first element's
        // size.
        if ((m_Dirty) && (m_Elements.Count > 0))
        {
            // Clamped so the row-wrap modulo and the page step never use zero columns.
            if (m_iNumElementsHorizontal < 1)
            {
                m_iNumElementsHorizontal = 1;
            }

            Vector2 delta, pageDelta, elementDelta;

            if (!IsVertical)
            {
                // The first element's size is the cell size for every element. A horizontal page
                // step is one row's width: 100 wide, padding 10 and 3 columns gives 330.
                pageDelta = new Vector2(m_Elements.First.Value.Size.x, 0);
                pageDelta.x = (m_Elements.First.Value.Size.x + m_fHorizontalFillPadding) * m_iNumElementsHorizontal;
                elementDelta = new Vector2(m_Elements.First.Value.Size.x + m_fHorizontalFillPadding, 0);
            }
            else
            {
                // Vertical mode stacks elements downward one per cell; the page offset later
                // multiplies this step again by NumElementsPerPage.
                pageDelta.x = 0;
                pageDelta.y = (m_Elements.First.Value.Size.y + m_fHorizontalFillPadding) * m_iNumElementsHorizontal;
                
                elementDelta = new Vector2(0, m_Elements.First.Value.Size.y + m_fHorizontalFillPadding);
            }

            //Refresh list position with alignment pos as start
            delta = new Vector2();
            // delta receives the step from one row to the next, with its sign set by the vertical
            // alignment.
            Vector3 startPos = GetStartPos(out delta);

            //Handle padding
            float paddingVertical = PaddingVertical;
            float paddingHorizontal = PaddingHorizontal;

            // Padding pushes inward from the anchored edge, so it is negated when anchoring to the
            // bottom or right.
            if (VerticalAlignment == EAlignV.Bottom)
            {
                //reverse padding direction
                paddingVertical = -PaddingVertical;
            }
            if (HorizontalAlignment == EAlignH.Right)
            {
                //reverse padding direction
                paddingHorizontal = -PaddingHorizontal;
            }

            startPos.x += paddingHorizontal;
            startPos.y += paddingVertical;

            //position
            Vector2 elementOffset = new Vector2();
            Vector2 currentElementPos = new Vector2();
            int curpos = 0;

            //!! Handle animation
            Vector2 vAnimationOffset = new Vector2();

            // Eases the remaining offset toward zero over m_PageAnimationDuration seconds. With
            // duration 1, after 0.5 s the factor is 0.5 and SmoothInterpolate leaves about 29%, so
            // an offset of 300 becomes about 88.
            if (m_AnimationTime >= 0)
            {
                m_AnimationTime += Time.deltaTime;
                vAnimationOffset = SmoothInterpolate(m_AnimationOffset, new Vector2(), Mathf.Clamp(m_AnimationTime / m_PageAnimationDuration, 0f, 1f));

                // The remaining offset becomes the eased value, and the difference is this frame's
                // step, which is then taken out of the swipe distance below.
                if (m_SwipeEnabled)
                {
                    vAnimationOffset = m_AnimationOffset - vAnimationOffset;
                    m_AnimationOffset -= vAnimationOffset;  //Must be done here instead of SwipeUpdate
                }

                // Past the duration the animation stops and its offset is cleared.
                if (m_AnimationTime > m_PageAnimationDuration)
                {
                    m_AnimationTime = -1;
                    m_AnimationOffset = new Vector2();
                }
            }

            // In swipe mode the frame's animation step is absorbed into the swipe distance, and
            // the whole list is shifted by that distance instead of by the animation offset.
            if (m_SwipeEnabled)
            {
                if (!IsVertical)
                {
                    m_CurrentSwipeDistance -= vAnimationOffset.x;
                }
                else
                {
                    m_CurrentSwipeDistance -= vAnimationOffset.y;
                }

                vAnimationOffset = Vector2.zero;
                if (!IsVertical)
                {
                    vAnimationOffset += new Vector2(m_CurrentSwipeDistance, 0);
                }
                else
                {
                    vAnimationOffset += new Vector2(0, m_CurrentSwipeDistance);
                }
            }

            // curpos is the element's list index, which selects its page and column.
            foreach (var element in m_Elements)
            {
                if (!IsVertical)
                {
                    // Whole pages between the element's page and the current one, times page width
                    // plus page padding. Index 9 at 4 per page is page 2, so on current page 1 it
                    // sits one page to the right.
                    elementOffset = (curpos / m_NumElementsPerPage - m_CurrentPage) * (pageDelta + new Vector2(m_PagePadding, 0));

                    // The dragged element is not repositioned, enabled or reported, so it stays
                    // under the pointer, but its cell is still consumed so the others keep their
                    // places.
                    if (element == m_DraggingElement)
                    {
                        currentElementPos += elementDelta;
                        if (curpos % m_iNumElementsHorizontal == (m_iNumElementsHorizontal - 1))
                        {
                            currentElementPos.x = 0;
                            currentElementPos += delta;
                        }
                        ++curpos;
                        if (curpos % m_NumElementsPerPage == 0)
                        {
                            currentElementPos = new Vector2();
                        }
                        continue;
                    }
                }
                else
                {
                    // Pages step downward by NumElementsPerPage cells. With height 50, no padding,
                    // 1 column and 4 per page, the next page sits 200 lower.
                    elementOffset = (-m_NumElementsPerPage) * (curpos / m_NumElementsPerPage - m_CurrentPage) * (pageDelta + new Vector2(0, m_PagePadding));
                }

                //handle element alignment
                Vector3 elementAlignmentOffset = new Vector3();
                // Shifts each element by its own size according to its alignment, from the cell's
                // top-left to where its anchor must go; a centered 100x40 element moves by (50,
                // -20).
                switch (element.AlignH)
                {
                    case EAlignH.Center:
                        elementAlignmentOffset.x = (element.Size.x) / 2;
                        break;
                    case EAlignH.Right:
                        elementAlignmentOffset.x = (element.Size.x);
                        break;
                    case EAlignH.Left:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
                switch (element.AlignV)
                {
                    case EAlignV.Center:
                        elementAlignmentOffset.y = -((element.Size.y) / 2);
                        break;
                    case EAlignV.Bottom:
                        elementAlignmentOffset.y = -(element.Size.y);
                        break;
                    case EAlignV.Top:
                        break;
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // Local z comes from the element itself, so the z set on append or by dragging
                // survives layout.
                element.transform.localPosition = startPos +
                                                  new Vector3(currentElementPos.x,
                                                              currentElementPos.y,
                                                              element.transform.localPosition.z) +
                                                  elementAlignmentOffset +
                                                  new Vector3(elementOffset.x, elementOffset.y, 0) +
                                                  new Vector3(vAnimationOffset.x, vAnimationOffset.y, 0);

                // Horizontal mode advances one column and wraps to a new row after the last
                // column; vertical mode moves one cell down.
                if (!IsVertical)
                {
                    currentElementPos += elementDelta;

                    // With 3 columns, indices 2, 5 and 8 end a row.
                    if (curpos % m_iNumElementsHorizontal == (m_iNumElementsHorizontal - 1))
                    {
                        currentElementPos.x = 0;
                        currentElementPos += delta;
                    }
                }
                else
                {
                    currentElementPos -= elementDelta;
                }

                // Without swiping only current-page elements stay enabled; with swiping all are
                // enabled, since any may be scrolled into view.
                if (!SwipeEnabled)
                {
                    if (curpos >= StartActivePos && curpos < EndActivePos)
                    {
                        element.Enabled = true;
                    }
                    else
                    {
                        element.Enabled = false;
                    }
                }
                else
                {
                    element.Enabled = true;
                }

                UpdateElement(element, curpos++);

                // After a page's last cell the running position restarts, because the page offset
                // places the next page.
                if (curpos % m_NumElementsPerPage == 0)
                {
                    currentElementPos = Vector2.zero;
                }
            }

            m_Dirty = false;
        }
    }

    /// <summary>
    /// Adds the swipe distance to element positions and clears the swipe distance and pending
    /// animation offset; RemoveAllElements calls it before destroying the elements.
    /// </summary>
    public void ResetListPosition()
    {
        foreach (var element in m_Elements)
        {
            if (IsVertical)
            {
                element.transform.localPosition = element.transform.localPosition + new Vector3(0, m_CurrentSwipeDistance, 0);
            }
            else
            {
                element.transform.localPosition = element.transform.localPosition + new Vector3(m_CurrentSwipeDistance, 0, 0);
            }

            m_CurrentSwipeDistance = 0;
            m_AnimationOffset = Vector2.zero;
        }

        CDralaviaDebug.Log("!!!!!!!!! m_CurrentSwipeDistance " + m_CurrentSwipeDistance);
    }

    /// <summary>
    /// Hook for subclasses; the base version only raises ElementUpdated with the element's list
    /// index.
    /// </summary>
    protected virtual void UpdateElement(T element, int pos)
    {
        TriggerOnElementUpdated(element, pos);
    }

    private void TriggerOnElementUpdated(T element, int pos)
    {
        if (ElementUpdated != null)
        {
            ElementUpdated.Invoke(element, pos);
        }
    }

    /// <summary>
    /// Returns the top-left of the first cell for the current alignment, and through delta the step
    /// to the next row (down for Top and Center, up for Bottom). Center and Bottom adjust the
    /// vertical start, then fall into Top's horizontal switch, where Center and Right likewise fall
    /// into Left.
    /// </summary>
    private Vector2 GetStartPos(out Vector2 delta)
    {
        Vector2 topLeft = GetThisTopLeft();

        delta = new Vector2(0, -m_Elements.First.Value.Size.y);
        switch (VerticalAlignment)
        {
            case EAlignV.Center:
                {
                    //First find the total height of a page, then subtract half from the top left of the list to set the startpos to the left
                    var totalPageHeight = 0f;
                    // Moves from the list's top edge to its vertical middle.
                    topLeft.y -= (Size.y) * 0.5f;

                    // Rows on one page: ceil(count / columns), capped by NumElementsPerPage and by
                    // ceil(perPage / columns). With 7 elements, 3 columns and 6 per page this
                    // gives min(6, 3, 2) = 2 rows.
                    int totalElementsToCount = Mathf.Min(NumElementsPerPage, m_Elements.Count);

                    //Count number of rows, and decrease the the number of elements to count if number of rows is less than NumElementsPerPage
                    totalElementsToCount = Mathf.Min(NumElementsPerPage, (m_Elements.Count / m_iNumElementsHorizontal) + ((m_Elements.Count % m_iNumElementsHorizontal) == 0 ? 0 : 1));
                    //Handle the case where the potential extra row never is formed because of many elements per row
                    totalElementsToCount = Mathf.Min(totalElementsToCount, NumElementsPerPage / m_iNumElementsHorizontal + ((NumElementsPerPage % m_iNumElementsHorizontal) == 0 ? 0 : 1));

                    if (m_Elements.Count >= m_iNumElementsHorizontal)
                    {
                        totalElementsToCount = Mathf.Min(totalElementsToCount, Mathf.CeilToInt((float)m_Elements.Count / (float)m_iNumElementsHorizontal));
                    }

                    var currentNode = m_Elements.First;
                    int n;
                    // Sums the heights of that many elements, one per row, without padding, then
                    // moves up by half so the block is centered; two rows of 40 move it up by 40.
                    for (n = 0; n < totalElementsToCount && n<m_Elements.Count; ++n)
                    {
                        totalPageHeight += currentNode.Value.Size.y;
                        currentNode = currentNode.Next;
                    }
                    totalPageHeight /= 2f;
                    topLeft.y += totalPageHeight;
                    goto case EAlignV.Top;
                }
            case EAlignV.Bottom:
                // Bottom anchors the first row one element height above the bottom edge, and rows
                // then advance upward.
                topLeft.y += -Size.y + m_Elements.First.Value.Size.y;
                delta = new Vector2(0, m_Elements.First.Value.Size.y);
                goto case EAlignV.Top;
            case EAlignV.Top:
                switch (HorizontalAlignment)
                {
                    case EAlignH.Center:
                        {
                            //First find the total width of the first row, then subtract half from the top left of the list to set the startpos to the left
                            var totalRowWidth = 0f;
                            // Starts at the list's horizontal middle and moves left by half a
                            // row's width, padding included; 3 columns of 100 with padding 10
                            // moves left by 165.
                            topLeft.x += (Size.x) * 0.5f;

                            //find total row width
                            var totalElementsToCount = Mathf.Min(m_iNumElementsHorizontal, m_Elements.Count);

                            var currentNode = m_Elements.First;
                            for (int n = 0; n < totalElementsToCount; ++n)
                            {
                                totalRowWidth += currentNode.Value.Size.x;
                                totalRowWidth += m_fHorizontalFillPadding;
                                currentNode = currentNode.Next;
                            }
                            totalRowWidth /= 2f;
                            topLeft.x -= totalRowWidth;
                            goto case EAlignH.Left;
                        }
                    case EAlignH.Right:
                        // Right anchoring starts from the list's right edge.
                        topLeft.x += Size.x;
                        goto case EAlignH.Left;
                    case EAlignH.Left:
                        // When a page is exactly one row, the row step is zeroed so wrapping never
                        // shifts an element vertically.
                        if (m_NumElementsPerPage == m_iNumElementsHorizontal)
                        {
                            delta.y = 0;
                        }
                        return topLeft;
                    default:
                        throw new ArgumentOutOfRangeException();
                }
            default:
                throw new ArgumentOutOfRangeException();
        }
    }

    /// <summary>
    /// Treats the relative anchor as the rect's center and moves half the size left and up to reach
    /// the top-left, with y growing upward.
    /// </summary>
    protected Vector2 GetThisTopLeft()
    {
        Vector2 ret = new Vector2();
        Vector3 anchor = GetRelativeAnchor();
        anchor.x -= 0.5f * Size.x;
        anchor.y += 0.5f * Size.y;
        ret = anchor;
        return ret;
    }

    /// <summary>
    /// Insert the inserting element before the target element in the list and updates the GUI
    /// </summary>
    public void InsertBefore(T insertingElement, T targetElement)
    {
        // Removing first keeps the element from appearing twice; Find then locates the target in
        // the updated list.
        m_Elements.Remove(insertingElement);
        m_Elements.AddBefore(m_Elements.Find(targetElement), insertingElement);
        SetDirty();
    }

    //Param0: dragged element
    //param1: target element, null if none
    protected virtual void TriggerOnElementStopDragging(T element, T targetElement)
    {
        if (ElementStopDragging != null)
        {
            ElementStopDragging(element, targetElement);
        }
    }

    protected virtual void TriggerOnElementStartDragging(T element)
    {
        if (ElementStartDragging != null)
        {
            ElementStartDragging(element);
        }
    }

    /// <summary>
    /// Sort the elements by the given sortmethod
    /// </summary>
    public void SortElements(IComparer<T> _comparer)
    {
        // Copied into a List so it can be sorted with the comparer, then the list is rebuilt in
        // sorted order. List.Sort is not stable, so equal elements may change order.
        List<T> aElements = new List<T>(m_Elements.Count);
        foreach (var elem in m_Elements)
        {
            aElements.Add(elem);
        }
        aElements.Sort(_comparer);

        m_Elements.Clear();
        for (int i = 0; i < aElements.Count; ++i)
        {
            m_Elements.AddLast(aElements[i]);
        }

        SetDirty();
    }

    /// <summary>
    /// Append the element at the end og the list, and
    /// trigger a refresh.
    /// </summary>
    public virtual void AppendElement(T element, bool _addLast)
    {
        // Null elements and ones already in the list are ignored, so appending the same element
        // twice has no effect.
        if (element != null && !m_Elements.Contains(element))
        {
            // Scale is saved before reparenting and restored afterwards, so the element keeps the
            // local scale it had before being added.
            Vector3 curScale = element.transform.localScale;
            if (_addLast)
            {
                m_Elements.AddLast(element);
            }
            else
            {
                m_Elements.AddFirst(element);
            }
            element.SetParent(this);
            // World z is set relative to the list, then local z is set to the same offset; the
            // local value is the one RefreshList keeps.
            Vector3 pos = element.transform.position;
            pos.z = this.transform.position.z + m_ChildElementZOffset;
            element.transform.position = pos;
            Vector3 posLocal = element.transform.localPosition;
            posLocal.z = m_ChildElementZOffset;
            element.transform.localPosition = posLocal;
            element.SetLayer(gameObject.layer);
            element.transform.localScale = curScale;
            SetDirty();

            //Increase swiping tolerance on buttons to avoid the GUI registering a hold (thus disabling swiping) when the user is trying to swipe. Increases the detected pixeldistance that the user can swipe with the button before it's deactivated.
            CGuiButton[] guiButtons = element.GetComponentsInChildren<CGuiButton>();
            if (guiButtons != null && guiButtons.Length > 0)
            {
                for (int i = 0; i < guiButtons.Length; ++i)
                {
                    guiButtons[i].SwipeTolerance = 20;
                }
            }
        }
    }

    public virtual void RemoveElement(T element)
    {
        // Destroys the element's GameObject as well; Unity carries out Destroy at the end of the
        // frame.
        m_Elements.Remove(element);
        GameObject.Destroy(element.gameObject);
        SetDirty();
    }

    public void RemoveAllElements()
    {
        // Swipe offset is cleared before the elements are removed.
        ResetListPosition();
        foreach (T element in m_Elements)
        {
            // Each element is detached before Destroy, which Unity defers to the end of the frame.
            element.SetParent((CGuiElement)null);
            GameObject.Destroy(element.gameObject);
        }
        m_Elements.Clear();
        SetDirty();
    }


    /// <summary>
    /// Also invalidates the cached PagePosition value so the next call recomputes it.
    /// </summary>
    [ContextMenu("ForceRefresh")]
    public virtual void SetDirty()
    {
        m_Dirty = true;
        m_bCalcPagePosition = true;
    }

    [ExecuteInEditMode]
    private void EditorUpdate()
    {
        m_Dirty = true;
        ScreenUpdate();
    }

    /// <summary>
    /// Releasing an arrow pages the list; every button yields false.
    /// </summary>
    public bool OnGuiButtonReleased(CGuiButton button, string eventIdentifier)
    {
        CDralaviaDebug.Log("OnGuiButtonReleased");

        if (button != null && m_ButtonArrowLeft!=null)
        CDralaviaDebug.Log(button.name + " " + m_ButtonArrowLeft.name);

        if (button == m_ButtonArrowLeft)
        {
            DecrementPage();
        }
        else if (button == m_ButtonArrowRight)
        {
            IncrementPage();
        }

        return false;
    }

    #region Paging
    /// <summary>
    /// Non-swipe mode moves back one page if not on page 0 and starts an animation from one page to
    /// the left (or up), so the content slides into place. Swipe mode computes a target swipe
    /// distance one step back and animates by the clamped difference.
    /// </summary>
    protected void DecrementPage()
    {
        if (!m_SwipeEnabled)
        {
            if (m_CurrentPage > 0)
            {
                m_CurrentPage--;
                showPage();

                if (!IsVertical)
                {
                    m_AnimationOffset = new Vector2(-m_Elements.First.Value.Size.x, 0);
                    m_AnimationOffset = new Vector2(-GetPageSize(), 0);
                }
                else
                {
                    m_AnimationOffset = new Vector2(0, GetPageSize());
                }

                m_AnimationTime = 0;
                SetDirty();
            }
        }
        else
        {
            // Target is the rounded-up page in page steps, signed like the swipe distance, plus
            // one step back. With step 110 and distance -250: page ceil(2.27) = 3 gives -330, plus
            // 110 gives -220, so 30 remain to travel.
            var animationDelta = CalcCurrentPage(false) * GetPageSize();
            if (m_CurrentSwipeDistance < 0)
            {
                animationDelta *= -1;
            }

            animationDelta += GetPageSize() * ((!IsVertical) ? 1f : -1f);

            var animationDeltaValue = Mathf.Abs(ClampCurrentSwipeDistance(animationDelta) - m_CurrentSwipeDistance);
            // If the target is already reached or clamps onto the current spot, it goes one step
            // further so the press still moves the list.
            if (Mathf.Abs(animationDeltaValue) <= 0.1f)
            {
                animationDelta += GetPageSize() * ((!IsVertical) ? 1f : -1f);
                animationDeltaValue = Mathf.Abs(ClampCurrentSwipeDistance(animationDelta) - m_CurrentSwipeDistance);
            }

            if (!IsVertical)
            {
                m_AnimationOffset = new Vector2(-animationDeltaValue, 0);
            }
            else
            {
                m_AnimationOffset = new Vector2(0, animationDeltaValue);
            }

            m_AnimationTime = 0;
            SetDirty();
        }
    }

    protected void IncrementPage()
    {
        CDralaviaDebug.Log("IncrementPage");
        if (!m_SwipeEnabled)
        {
            // Last page index; 9 elements at 4 per page gives 8/4 = 2.
            int iticks = (m_Elements.Count - 1);

            iticks /= m_NumElementsPerPage;

            if (m_CurrentPage < iticks)
            {
                m_CurrentPage++;
                showPage();

                if (!IsVertical)
                {
                    m_AnimationOffset = new Vector2(m_Elements.First.Value.Size.x, 0);
                    m_AnimationOffset = new Vector2(GetPageSize(), 0);
                }
                else
                {
                    m_AnimationOffset = new Vector2(0, -GetPageSize());
                }

                m_AnimationTime = 0;
                SetDirty();
            }
        }
        else
        {
            // Mirror of DecrementPage's swipe branch, using the rounded-down page and stepping
            // forward.
            var animationDelta = CalcCurrentPage(true) * GetPageSize();
            if (m_CurrentSwipeDistance < 0)
            {
                animationDelta *= -1;
            }

            animationDelta += -GetPageSize() * ((!IsVertical) ? 1f : -1f);

            var animationDeltaValue = Mathf.Abs(ClampCurrentSwipeDistance(animationDelta) - m_CurrentSwipeDistance);
            if (Mathf.Abs(animationDeltaValue) <= 0.1f)
            {
                animationDelta += -GetPageSize() * ((!IsVertical) ? 1f : -1f);
                animationDeltaValue = Mathf.Abs(ClampCurrentSwipeDistance(animationDelta) - m_CurrentSwipeDistance);
            }

            if (!IsVertical)
            {
                m_AnimationOffset = new Vector2(animationDeltaValue, 0);
            }
            else
            {
                m_AnimationOffset = new Vector2(0, -animationDeltaValue);
            }

            m_AnimationTime = 0;
            SetDirty();
        }
    }

    public void SetPage(int page)
    {
        // Clamped to the last page; with an empty list (0-1)/n truncates to 0, so page 0.
        page = Mathf.Clamp(page, 0, (m_Elements.Count - 1) / m_NumElementsPerPage);
        m_CurrentPage = page;
        showPage();
        SetDirty();
    }
    #endregion

    /// <summary>
    /// Ease-out curve: -cos(pi/2·t + pi/2) equals sin(pi/2·t), so t = 0 gives start, t = 1 gives
    /// end, and t = 0.5 is about 71% of the way.
    /// </summary>
    private Vector2 SmoothInterpolate(Vector2 start, Vector2 end, float interpolator)
    {
        const float PI = Mathf.PI;
        return start + (end - start) * (-1 * Mathf.Cos((PI / 2) * interpolator + PI / 2));
    }

    public int NumPages
    {
        // Rounded up; 9 elements at 4 per page gives 3, and an empty list gives 0.
        get { return Mathf.CeilToInt((float)m_Elements.Count / (float)m_NumElementsPerPage); }
    }

    #region Page indicators

    /// <summary>
    /// Indicator objects, one per page, rebuilt by showPage when the page count changes.
    /// </summary>
    private List<GameObject> m_CurPages = new List<GameObject>();
    /// <summary>
    /// Cache flag for PagePosition, set again by SetDirty.
    /// </summary>
    private bool m_bCalcPagePosition = true;

    private void showPage()
    {
        // Indicators are rebuilt only when the page count changes; otherwise only their alpha is
        // updated.
        if (m_CurPages.Count != NumPages)
        {
            foreach (GameObject obj in m_CurPages)
            {
                GameObject.Destroy(obj);
            }
            m_CurPages.Clear();

            for (int i = 0; i < NumPages; i++)
            {
                if (m_CurPagePrefab != null)
                {
                    GameObject InstancedObject = (GameObject)GameObject.Instantiate(m_CurPagePrefab);
                    // Requires m_CurPageRoot whenever a prefab is set.
                    InstancedObject.transform.parent = m_CurPageRoot.transform;

                    Vector3 _Position = InstancedObject.transform.localPosition;
                    if (!IsVertical)
                    {
                        // Indicators are spaced evenly from half the total span before the root; 3
                        // pages with offset 20 sit at -30, -10 and 10.
                        _Position = new Vector3(-(m_CurPageOffset * ((NumPages) / 2.0f)) + (m_CurPageOffset * i), 0, 0);
                    }
                    else
                    {
                        _Position = new Vector3(0, -(m_CurPageOffset * ((NumPages) / 2.0f)) + (m_CurPageOffset * i), 0);
                    }
                    InstancedObject.transform.localPosition = _Position;

                    InstancedObject.layer = gameObject.layer;

                    m_CurPages.Add(InstancedObject);
                }
            }
        }

        for (int i = 0; i < NumPages; i++)
        {
            if (m_CurPages.Count > i && m_CurPages[i] != null)
            {
                CGuiImage _GuiImage = m_CurPages[i].GetComponent<CGuiImage>();
                if (_GuiImage)
                {
                    Color _SpriteColor = _GuiImage.Sprite.color;
                    // The current page is fully opaque and the others half transparent; swiping
                    // does not move m_CurrentPage, so in swipe mode the highlight follows only
                    // SetPage.
                    _SpriteColor.a = (i == m_CurrentPage ? 1.0f : 0.5f);
                    _GuiImage.Sprite.color = _SpriteColor;
                }
            }
        }
    }
#endregion

    /// <summary>
    /// Chooses between continuous swiping and discrete paging; read by ScreenUpdate, RefreshList,
    /// the paging methods and the page arithmetic.
    /// </summary>
    [SerializeField]
    private bool m_SwipeEnabled = true;

    public bool SwipeEnabled
    {
        get { return m_SwipeEnabled; }
        set { m_SwipeEnabled = value; }
    }

    /// <summary>
    /// Together with swipe mode, makes HitTestWorldCoords use SwipeSize instead of the list's own
    /// size.
    /// </summary>
    [SerializeField]
    private bool m_SwipeSizeEnabled = false;

    public bool SwipeSizeEnabled
    {
        get { return m_SwipeSizeEnabled; }
        set { m_SwipeSizeEnabled = value; }
    }

    [SerializeField]
    public Vector2 m_vSwipeSize = new Vector2(100, 100);

    public Vector2 SwipeSize
    {
        get { return m_vSwipeSize; }
        set { m_vSwipeSize = value; }
    }

    //Swiping
    public enum eSwipeState
    {
        NotSwiping, Swiping, PostSwipe
    }

    /// <summary>
    /// Starts in Swiping, so the first held press scrolls at once without the hit test or the
    /// 2-pixel threshold.
    /// </summary>
    private eSwipeState m_SwipeState = eSwipeState.Swiping;

    private Vector2 m_SwipeStartPosition;
    private Vector2 m_LastSwipePosition;
    private Vector2 m_CurrentSwipePosition;
    /// <summary>
    /// Scroll offset along the paging axis, clamped to [GetTotalSwipeDistance, 0] horizontally and
    /// [0, GetTotalSwipeDistance] vertically.
    /// </summary>
    private float m_CurrentSwipeDistance;
    /// <summary>
    /// Progress from 0 to 1 of the post-swipe glide.
    /// </summary>
    private float m_CurSwipeDelta;

    public eSwipeState SwipeState
    {
        get { return m_SwipeState; }
    }

    public float ListPosition
    {
        get { return m_CurrentSwipeDistance; }
        set { m_CurrentSwipeDistance = value; }
    }

    /// <summary>
    /// Overwritten with the release speed, in pixels per frame, when a swipe ends fast enough.
    /// </summary>
    [SerializeField]
    private float m_SwipeSpeed = 1;

    public float SwipeSpeed
    {
        get { return m_SwipeSpeed; }
        set { m_SwipeSpeed = value; }
    }

    [SerializeField]
    private float m_SwipeDistance = 200;

    public float SwipeDistance
    {
        get { return m_SwipeDistance; }
        set { m_SwipeDistance = value; }
    }

    /// <summary>
    /// True until the first drag frame in Swiping, which uses the current pointer as its previous
    /// position so that step adds nothing.
    /// </summary>
    private bool m_bFirstSwipeAction = true;

    /// <summary>
    /// NotSwiping waits for a press inside the list and a move of over 2 pixels. Swiping adds
    /// pointer movement to the swipe distance and on release either stops or, if the last frame
    /// moved over 0.2 pixels, starts PostSwipe. PostSwipe glides with an easing speed for half a
    /// second unless a new press resumes Swiping. The distance is clamped every frame.
    /// </summary>
    private void SwipeUpdate()
    {
        // No swiping when everything fits on one page, or in vertical mode when every element is
        // visible.
        if (m_Elements == null || m_Elements.Count <= NumElementsPerPage || (IsVertical && m_Elements.Count <= NumVerticalElementsShown))
        {
            return;
        }

        // Swipe input is skipped when a global button filter forbids pressing both arrows.
        if (CGuiButton.s_ButtonFilters != null && 
            m_ButtonArrowLeft != null && 
            !CGuiButton.s_ButtonFilters.ButtonAllowed(m_ButtonArrowLeft, CStateObjects.EState.STATE_PRESSED)
            && m_ButtonArrowRight != null
            && !CGuiButton.s_ButtonFilters.ButtonAllowed(m_ButtonArrowRight, CStateObjects.EState.STATE_PRESSED))
        {
            return;
        }

        if (SwipeEnabled && m_Elements.Count > 0) //Preparations done
        {
            Vector2 swipeTouchPosition = Vector2.zero;
            bool swipeTouchDown = false;
            bool swipeTouchUp = false;
            bool swipeTouchDrag = false;

            //Input handling
            swipeTouchPosition = Input.mousePosition;

            swipeTouchDown = Input.GetButtonDown("Fire1");
            swipeTouchUp = Input.GetButtonUp("Fire1");
            swipeTouchDrag = Input.GetButton("Fire1");

            //!!! hack for dragging...
            if (swipeTouchUp == true)
            {
                // Any release shows the arrows again and re-enables global scrolling, which
                // starting a swipe turns off.
                SetArrowButtons(true);
                CInputManager.Instance.EnableScrolling = true;
            }

            switch (m_SwipeState)
            {
                case eSwipeState.NotSwiping:
                    {
                        // The press position is recorded before the swipe threshold is reached.
                        if (swipeTouchDown && HitTest(swipeTouchPosition))
                        {
                            m_SwipeStartPosition = swipeTouchPosition;
                            m_CurrentSwipePosition = swipeTouchPosition;
                            m_LastSwipePosition = swipeTouchPosition;
                        }

                        if (swipeTouchDrag)
                        {
                            var delta = (m_SwipeStartPosition - swipeTouchPosition);
                            // sqrMagnitude above 4 means the pointer moved more than 2 pixels from
                            // the press.
                            if (delta.sqrMagnitude > 4f && HitTest(swipeTouchPosition))
                            {
                                m_SwipeState = eSwipeState.Swiping;
                                CInputManager.Instance.EnableScrolling = false;

                                m_SwipeStartPosition = swipeTouchPosition;
                                m_CurrentSwipePosition = swipeTouchPosition;
                            }
                        }
                    }
                    break;
                case eSwipeState.Swiping:
                    {
                        if (swipeTouchDrag)
                        {
                            if (!m_bFirstSwipeAction)
                            {
                                m_LastSwipePosition = m_CurrentSwipePosition;
                            }
                            else
                            {
                                m_LastSwipePosition = swipeTouchPosition;
                                m_bFirstSwipeAction = false;
                            }

                            m_CurrentSwipePosition = swipeTouchPosition;

                            if (!IsVertical)
                            {
                                // Adds the pointer movement since the previous frame along the
                                // paging axis.
                                m_CurrentSwipeDistance += (m_CurrentSwipePosition.x - m_LastSwipePosition.x);
                            }
                            else
                            {
                                m_CurrentSwipeDistance += (m_CurrentSwipePosition.y - m_LastSwipePosition.y);
                            }

                            SetDirty();
                        }
                        else if (swipeTouchUp)
                        {
                            m_SwipeState = eSwipeState.NotSwiping;
                            SetDirty();

                            //Check if swipe speed is enough
                            float swipeDelta;
                            if (!IsVertical)
                            {
                                swipeDelta = swipeTouchPosition.x - m_LastSwipePosition.x;
                            }
                            else
                            {
                                swipeDelta = (swipeTouchPosition.y - m_LastSwipePosition.y);
                            }

                            // Release speed is the last frame's movement; a final move of 15
                            // pixels starts a glide that begins near 15 per frame and eases toward
                            // 0.
                            if (Mathf.Abs(swipeDelta) > 0.2f)
                            {
                                m_SwipeSpeed = swipeDelta;
                                m_SwipeState = eSwipeState.PostSwipe;
                                m_CurSwipeDelta = 0;
                                SetDirty();
                            }
                        }
                    }
                    break;
                case eSwipeState.PostSwipe:
                    {
                        // A new press during a glide stops it and resumes direct dragging without
                        // the threshold or a hit test.
                        if (swipeTouchDown)
                        {
                            CInputManager.Instance.EnableScrolling = false;

                            //back to swiping
                            m_SwipeState = eSwipeState.Swiping;
                            m_SwipeSpeed = 0;
                            m_CurrentSwipePosition = swipeTouchPosition;
                            m_LastSwipePosition = swipeTouchPosition;
                        }
                        else
                        {
                            // Progress grows by twice the frame time, so a glide lasts half a
                            // second.
                            m_CurSwipeDelta += Time.deltaTime * 2f;
                            if (m_CurSwipeDelta >= 1)
                            {
                                //reset
                                m_SwipeSpeed = 0;
                                m_SwipeState = eSwipeState.NotSwiping;
                                SetDirty();
                            }
                            else
                            {
                                //handle post swipe delta
                                float tmp;
                                if (!IsVertical)
                                {
                                    // Per-frame movement eases from m_SwipeSpeed to 0; speed 15 at
                                    // progress 0.5 adds about 4.4 this frame.
                                    tmp = SmoothInterpolate(new Vector2(m_SwipeSpeed, 0), Vector2.zero, m_CurSwipeDelta).x;
                                }
                                else
                                {
                                    tmp = SmoothInterpolate(new Vector2(0, m_SwipeSpeed), Vector2.zero, m_CurSwipeDelta).y;
                                }

                                m_CurrentSwipeDistance += tmp;
                                SetDirty();
                            }
                        }
                    }
                    break;
            }

            var lastSwipeDistance2 = m_CurrentSwipeDistance;
            m_CurrentSwipeDistance = ClampCurrentSwipeDistance(m_CurrentSwipeDistance);
            // Reaching either end cancels a glide so it does not keep pushing against the limit.
            if (lastSwipeDistance2 != m_CurrentSwipeDistance && m_SwipeState == eSwipeState.PostSwipe)
            {
                m_SwipeSpeed = 0;
                m_SwipeState = eSwipeState.NotSwiping;
                SetDirty();
            }
        }
    }

    /// <summary>
    /// With swipe mode and SwipeSizeEnabled both set, hits are tested against SwipeSize instead of
    /// the list's size.
    /// </summary>
    public override bool HitTestWorldCoords(Vector3 _vWorldPos)
    {
        Vector2 _vSize=Size;
        if (SwipeEnabled && SwipeSizeEnabled)
        {
            _vSize = SwipeSize;
        }

        return HitTestWorldCoords(_vWorldPos, _vSize);
    }
    /// <summary>
    /// Horizontal scrolling moves content left, so its range is negative; vertical scrolling moves
    /// content up, so its range is positive.
    /// </summary>
    protected float ClampCurrentSwipeDistance(float _currentSwipeDistance)
    {
        float _min;
        float _max;

        if (!IsVertical)
        {
            _min = GetTotalSwipeDistance();
            _max = 0;
        }
        else
        {
            _min = 0;
            _max = GetTotalSwipeDistance();
        }

        float _fOffset = 0;
        _currentSwipeDistance = Mathf.Clamp(_currentSwipeDistance, _min - _fOffset, _max - _fOffset);

        return _currentSwipeDistance;
    }

    /// <summary>
    /// Horizontal: full pages minus one, times columns, gives the column steps beyond the first
    /// page, less the empty columns of a short last row. With 9 elements, 4 per page, 2 columns and
    /// cell 110: ceil(2.25) = 3, minus 1 times 2 is 4, and remainder 1 removes 1, so -330.
    /// </summary>
    protected float GetTotalSwipeDistance()
    {
        if (!IsVertical)
        {
            var numPages = Mathf.CeilToInt((float)Elements.Count / (float)NumElementsPerPage);
            numPages -= 1; //on the last page
            numPages *= m_iNumElementsHorizontal;

            //last page is not filled, decrease with the rest of empty items
            var lastpageHasExcessItems = Elements.Count % NumElementsPerPage;
            if (lastpageHasExcessItems > 0 && lastpageHasExcessItems < NumElementsHorizontal)
            {
                numPages -= NumElementsHorizontal - lastpageHasExcessItems;
            }

            return -((m_Elements.First.Value.Size.x + m_fHorizontalFillPadding) * numPages);
        }

        //Vertical
        int numNumthings = Elements.Count - NumVerticalElementsShown;

        // Vertical: one cell step per element beyond those shown; 10 elements with 6 shown and
        // cell 50 gives 200.
        return (m_Elements.First.Value.Size.y + m_fHorizontalFillPadding) * numNumthings;
    }

    /// <summary>
    /// Paging step: one cell in swipe mode, otherwise a full row (columns times cell); 0 for an
    /// empty list.
    /// </summary>
    protected float GetPageSize()
    {
        if (m_Elements == null || m_Elements.First == null || m_Elements.First.Value == null)
        {
            return 0;
        }

        if (!IsVertical)
        {
            if (!SwipeEnabled)
            {
                return (m_Elements.First.Value.Size.x + m_fHorizontalFillPadding) * NumElementsHorizontal;
            }
            else
            {
                return m_Elements.First.Value.Size.x + m_fHorizontalFillPadding;
            }
        }
        else
        {
            if (!SwipeEnabled)
            {
                return (m_Elements.First.Value.Size.y + m_fHorizontalFillPadding) * NumElementsHorizontal;
            }
            else
            {
                return m_Elements.First.Value.Size.y + m_fHorizontalFillPadding;
            }
        }
    }

    /// <summary>
    /// Page index from the swipe distance minus the pending animation offset, in page steps,
    /// rounded to two decimals so near-whole values snap. Increasing truncates, otherwise it rounds
    /// up; 219.9 over 110 becomes 2.00, so both yield 2.
    /// </summary>
    protected int CalcCurrentPage(bool _increasing)
    {
        float animOffset;
        if (!IsVertical)
        {
            animOffset = m_AnimationOffset.x;
        }
        else
        {
            animOffset = m_AnimationOffset.y;
        }

        float fPagePos = Mathf.Round(100f * Mathf.Abs(m_CurrentSwipeDistance - animOffset) / GetPageSize()) / 100f;

        int _curSwipeDistancePage = 0;
        if (_increasing)
        {
            _curSwipeDistancePage = (int)fPagePos;
        }
        else
        {
            _curSwipeDistancePage = Mathf.CeilToInt(fPagePos);
        }

        return _curSwipeDistancePage;
    }

    private float m_fPagePosition = 0;
    public float PagePosition()
    {
        bool _bCalcDone = false;
        return PagePosition(out _bCalcDone);
    }

    /// <summary>
    /// Same measure as CalcCurrentPage but fractional and cached until SetDirty; _calcDone tells
    /// whether this call recomputed it.
    /// </summary>
    public float PagePosition(out bool _calcDone)
    {
        _calcDone = false;
        if (m_bCalcPagePosition)
        {
            float animOffset;
            if (!IsVertical)
            {
                animOffset = m_AnimationOffset.x;
            }
            else
            {
                animOffset = m_AnimationOffset.y;
            }

            m_fPagePosition = Mathf.Round(100f * Mathf.Abs(m_CurrentSwipeDistance - animOffset) / GetPageSize()) / 100f;
            m_bCalcPagePosition = false;

            _calcDone = true;
        }

        return m_fPagePosition;
    }

    /// <summary>
    /// Swipe mode counts the page steps in the total swipe range; -330 over 110 gives 3.
    /// </summary>
    protected int GetMaxPage()
    {
        if (m_Elements == null || m_Elements.Count == 0)
        {
            return 0;
        }

        if (!SwipeEnabled)
        {
            return (m_Elements.Count - 1) / m_NumElementsPerPage;
        }
        else
        {
            return (int)(Mathf.Abs(GetTotalSwipeDistance()) / GetPageSize());
        }
    }
}
