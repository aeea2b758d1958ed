/*
 * Clips UI graphics to the area of this object's RectTransform. The rect is converted to screen
 * space, then to a -1 to 1 range, and written as _ScissorRect into a per-graphic copy of the
 * material of every Graphic below, inactive ones included. The rect is reapplied in Awake,
 * OnEnable, on a resolution change, and in LateUpdate whenever NeedsApply has been raised by
 * TriggerApply or CUGuiClippingMaskSetter. CheckElementVisible tests elements against the last
 * computed rect.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Simple script that sets a scissor UV rect to all materials of child
/// gameObjects and the gameObject itself.
/// </summary>
[RequireComponent(typeof(RectTransform))]
public class CUGuiClippingMask : MonoBehaviour
{
    /// <summary>
    /// Starts true, but Awake's ApplyAll clears it; afterwards LateUpdate applies at most once per
    /// frame while it is set.
    /// </summary>
    private bool m_NeedsApply = true;
    public bool NeedsApply
    {
        get
        {
            return m_NeedsApply;
        }
        set
        {
            m_NeedsApply = value;
        }
    }

    // Member variables

    private RectTransform m_Transform;
    /// <summary>
    /// Holds xMin and xMax in x and y, and yMin and yMax in z and w, each in the -1 to 1 range.
    /// </summary>
    private Vector4 m_ShaderRect;
    /// <summary>
    /// Screen-space rect from the last UpdateClipRect call, kept for CheckElementVisible.
    /// </summary>
    private Rect m_VisibleRect;


    // Private functions

    void Awake()
    {
        m_Transform = GetComponent<RectTransform>();

        ApplyAll();

        // The subscription happens only when the manager exists at Awake time; OnDestroy mirrors
        // that check when unsubscribing.
        if (CGuiManager.Instance != null)
        {
            CGuiManager.Instance.OnResolutionChanged += OnResolutionChanged;
        }
    }

    void OnEnable()
    {
        ApplyAll();
    }

    void OnDestroy()
    {
        if (CGuiManager.Instance != null)
        {
            CGuiManager.Instance.OnResolutionChanged -= OnResolutionChanged;
        }
    }


    public void LateUpdate()
    {
        if (NeedsApply)
        {
            ApplyAll();
        }
    }

    private void OnResolutionChanged()
    {
        ApplyAll();
    }

   

    public void ApplyAll()
    {
        UpdateClipRect();

        // Passing true includes inactive children, so hidden graphics are already clipped when
        // they are shown.
        Graphic[] arrCanvasRenderer = GetComponentsInChildren<Graphic>(true);

        for (int j = 0; j < arrCanvasRenderer.Length; ++j)
        {
            Material mat = arrCanvasRenderer[j].material;
            if (mat != null)
            {
                // create material instanced on first use
                if (mat.name.StartsWith("scis") == false)
                {
                    // The "scis" prefix marks the copy, so later passes reuse it instead of
                    // copying again; the rest of the name comes from the material's string form.
                    string sName = "scis" + "" + mat;
                    mat = new Material(mat);
                    mat.name = sName;
                    arrCanvasRenderer[j].material = mat;
                }

                mat.SetVector("_ScissorRect", m_ShaderRect);
            }
            else
            {
                CDralaviaDebug.LogError("CanvasRenderer: " + arrCanvasRenderer[j].name + " is missing a material!");
            }
        }


        // Cleared only after every graphic has been processed, which stops LateUpdate from
        // repeating the work next frame.
        m_NeedsApply = false;
    }

    public void UpdateClipRect()
    {
        UpdateClipRect(ConstructHelper(transform as RectTransform));
    }

    /// <summary>
    /// Uses the same math as the raycast rect helper: rect (-50, -25, 100, 50) at scale 2 and
    /// position (400, 300) becomes (300, 250, 200, 100).
    /// </summary>
    private static Rect ConstructHelper(RectTransform _Element)
    {
        Rect res = _Element.rect;

        Canvas canvas = CUnityUtils.FindScriptInParent<Canvas>(_Element.gameObject);
        res.position *= canvas.scaleFactor;
        res.width *= canvas.scaleFactor;
        res.height *= canvas.scaleFactor;
        res.position += (Vector2)_Element.position;

        return res;
    }

    /// <summary>
    /// Applies the stored shader rect to one subtree without recomputing it, and skips inactive
    /// children because includeInactive is not passed.
    /// </summary>
    public void RegisterSingleElement(Transform _Element)
    {
        Graphic[] arrCanvasRenderer = _Element.GetComponentsInChildren<Graphic>();

        for (int i = 0; i < arrCanvasRenderer.Length; ++i)
        {
            Material mat = arrCanvasRenderer[i].material;
            if (mat != null)
            {
                // create material instanced on first use
                if (mat.name.StartsWith("scis") == false)
                {
                    string sName = "scis" + "" + mat;
                    mat = new Material(mat);
                    mat.name = sName;
                    arrCanvasRenderer[i].material = mat;
                }

                mat.SetVector("_ScissorRect", m_ShaderRect);
            }
            else
            {
                CDralaviaDebug.LogError("CanvasRenderer: " + arrCanvasRenderer[i].name + " is missing a material!");
            }
        }
    }

    public static void TriggerApply(Transform _Element)
    {
        TriggerApply(_Element, null);
    }

    /// <summary>
    /// Only raises NeedsApply on the given mask, or on the nearest parent mask when none is given;
    /// the actual apply happens in that mask's next LateUpdate.
    /// </summary>
    public static void TriggerApply(Transform _Element, CUGuiClippingMask _Mask)
    {
        CUGuiClippingMask mask = _Mask;

        if (_Mask == null)
        {
            mask = _Element.GetComponentInParent<CUGuiClippingMask>();
        }
        CDralaviaDebug.Assert(mask != null, "You must insert the element to scene hierarchy before you can trigger apply on its parent CUGuiClippingMask!");
        if (mask != null)
        {
            mask.NeedsApply = true;
        }
    }

    /// <summary>
    /// Updates the clipping rect
    /// </summary>
    /// <param name="_VisibleRect">This rect has to be in screen space</param>
    public void UpdateClipRect(Rect _VisibleRect)
    {
        m_VisibleRect = _VisibleRect;

        // Dividing by half the screen size and subtracting 1 maps pixels to -1 to 1: on a 1920 by
        // 1080 screen, xMin 480 gives 480 / 960 - 1 = -0.5, and xMax 1440 gives 0.5.
        Vector2 halfScreenSize = CCameraCombiner.ScreenSize * 0.5f;

        m_ShaderRect = new Vector4();
        m_ShaderRect.x = m_VisibleRect.xMin / halfScreenSize.x;
        m_ShaderRect.y = m_VisibleRect.xMax / halfScreenSize.x;
        m_ShaderRect.z = m_VisibleRect.yMin / halfScreenSize.y;
        m_ShaderRect.w = m_VisibleRect.yMax / halfScreenSize.y;

        m_ShaderRect.x -= 1f;
        m_ShaderRect.y -= 1f;
        m_ShaderRect.z -= 1f;
        m_ShaderRect.w -= 1f;
    }

    /// <summary>
    /// Returns true when either horizontal edge of the element lies within the rect's x range and
    /// either vertical edge lies within its y range; a null element gives false. With the rect
    /// spanning x 0 to 100, an element spanning 90 to 130 passes on its left edge.
    /// </summary>
    public bool CheckElementVisible(CGuiElement _Element)
    {
        if (_Element != null)
        {
            Vector3 guiCenter = _Element.GetRelativeAnchor() + _Element.transform.position;
            float left = guiCenter.x - _Element.Size.x * 0.5f;
            float bottom = guiCenter.y - _Element.Size.y * 0.5f;
            float right = left + _Element.Size.x;
            float up = bottom + _Element.Size.y;

            if ((left >= m_VisibleRect.xMin && left <= m_VisibleRect.xMax) || (right >= m_VisibleRect.xMin && right <= m_VisibleRect.xMax))
            {
                if ((bottom >= m_VisibleRect.yMin && bottom <= m_VisibleRect.yMax) || (up >= m_VisibleRect.yMin && up <= m_VisibleRect.yMax))
                {
                    return true;
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Looks the shader up by name only when the reference is still null, and logs an editor error
    /// if the lookup also fails.
    /// </summary>
    private void ConfigureShader(ref Shader _Shader, string _ShaderName)
    {
        if (_Shader == null)
        {
            _Shader = Shader.Find(_ShaderName);
        }

        if (_Shader == null)
        {
            CDralaviaDebug.LogError("Could not find shader! (" + _ShaderName + ")", CDralaviaLogType.Editor);
        }
    }
}
