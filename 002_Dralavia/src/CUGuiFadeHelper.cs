/*
 * Fades a UI subtree by writing one alpha into the color of its Graphics. Four channel values,
 * each read through its EUsage mode, are multiplied together. Nested fade helpers are not painted
 * directly; they get the channels marked for deriving and handle their own subtrees. In immediate
 * mode, setting a channel applies the result at once; otherwise LateUpdate eases toward it. Every
 * live helper is also listed in a static set.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Marker component: a Graphic on its object keeps its own alpha, while children are still visited
/// and raycast adjustment still applies.
/// </summary>
public class CUGuiIgnoredByFadeHelper : MonoBehaviour
{

}

/// <summary>
/// ExecuteInEditMode makes Awake, LateUpdate and OnDestroy run in the editor too, so fades preview
/// there.
/// </summary>
[ExecuteInEditMode]
public class CUGuiFadeHelper : MonoBehaviour
{
    public enum EUsage   // If using derived values, add another usage that ignores the values you set by hand here.
    {
        /// <summary>
        /// NORMAL uses the value, REVERSED uses 1 minus it, IGNORE counts as 1, DERIVE copies it
        /// from the parent helper, and REVERSED_DERIVE copies it and then reverses it.
        /// </summary>
        NORMAL = 0,
        REVERSED,
        IGNORE,
        DERIVE,
        REVERSED_DERIVE,
    }

    [SerializeField]
    private EUsage m_Usage0;
    [SerializeField]
    private EUsage m_Usage1;
    [SerializeField]
    private EUsage m_Usage2;
    [SerializeField]
    private EUsage m_Usage3;

    [SerializeField]
    private float m_Alpha0 = 1.0f;
    [SerializeField]
    private float m_Alpha1 = 1.0f;
    [SerializeField]
    private float m_Alpha2 = 1.0f;
    [SerializeField]
    private float m_Alpha3 = 1.0f;
    [SerializeField]
    private bool m_ImmediateMode = false;
    [SerializeField]
    private float m_fSpeed = 0.1f;
    [SerializeField]
    private bool m_AdjustRaycast;           // enables or disables raycast for graphic based on alpha
    [SerializeField]
    private bool m_Recursive = true;


    public bool ImmediateMode { get { return m_ImmediateMode; } set { m_ImmediateMode = value; } }
    /// <summary>
    /// Only this setter clamps to 0..1; a value entered in the inspector is stored as given.
    /// </summary>
    public float Speed { get { return m_fSpeed; } set { m_fSpeed = Mathf.Clamp(value, 0.0f, 1.0f); } }
    public bool AdjustRaycast { get { return m_AdjustRaycast; } set { m_AdjustRaycast = value; } }
    public bool Recursive { get { return m_Recursive; } set { m_Recursive = value; } }

    public EUsage Usage0 { get { return m_Usage0; } set { m_Usage0 = value; } }
    public EUsage Usage1 { get { return m_Usage1; } set { m_Usage1 = value; } }
    public EUsage Usage2 { get { return m_Usage2; } set { m_Usage2 = value; } }
    public EUsage Usage3 { get { return m_Usage3; } set { m_Usage3 = value; } }

    /// <summary>
    /// An index outside 0 to 3 is ignored.
    /// </summary>
    public void SetAlpha(int _idx, float _value)
    {
        switch(_idx)
        {
            case 0:
                Alpha0 = _value;
                break;

            case 1:
                Alpha1 = _value;
                break;

            case 2:
                Alpha2 = _value;
                break;

            case 3:
                Alpha3 = _value;
                break;

        }
    }
    public float Alpha0
    {
        get { return m_Alpha0; }
        set
        {
            m_Alpha0 = value;
            // Applies at once only in immediate mode; otherwise the next LateUpdate picks up the
            // change.
            UpdateAlphaValue(m_ImmediateMode);
        }
    }

    public float Alpha1
    {
        get { return m_Alpha1; }
        set
        {
            m_Alpha1 = value;
            UpdateAlphaValue(m_ImmediateMode);
        }
    }

    public float Alpha2
    {
        get { return m_Alpha2; }
        set
        {
            m_Alpha2 = value;
            UpdateAlphaValue(m_ImmediateMode);
        }
    }

    public float Alpha3
    {
        get { return m_Alpha3; }
        set
        {
            m_Alpha3 = value;
            UpdateAlphaValue(m_ImmediateMode);
        }
    }

    /// <summary>
    /// Holds -1 until the first computation has run.
    /// </summary>
    private float m_CurrentAlpha = -1f;

    private void UpdateAlphaValue(bool _ImmediateMode)
    {
        // LateUpdate passes true even outside immediate mode, so the lerp below still runs there.
        if (_ImmediateMode == false)
        {
            // Update while in LateUpdate.
            return;
        }

        var oldAlpha = m_CurrentAlpha;

        // Update Alpha to new immediate value.
        var target_alpha = m_Alpha0;
        if (m_Usage0 == EUsage.REVERSED || m_Usage0 == EUsage.REVERSED_DERIVE)
            target_alpha = 1f - m_Alpha0;
        else if (m_Usage0 == EUsage.IGNORE)
            target_alpha = 1f;

        var target_alpha1 = m_Alpha1;
        if (m_Usage1 == EUsage.REVERSED || m_Usage1 == EUsage.REVERSED_DERIVE)
            target_alpha1 = 1f - m_Alpha1;
        else if (m_Usage1 == EUsage.IGNORE)
            target_alpha1 = 1f;

        var target_alpha2 = m_Alpha2;
        if (m_Usage2 == EUsage.REVERSED || m_Usage2 == EUsage.REVERSED_DERIVE)
            target_alpha2 = 1f - m_Alpha2;
        else if (m_Usage2 == EUsage.IGNORE)
            target_alpha2 = 1f;

        var target_alpha3 = m_Alpha3;
        if (m_Usage3 == EUsage.REVERSED || m_Usage3 == EUsage.REVERSED_DERIVE)
            target_alpha3 = 1f - m_Alpha3;
        else if (m_Usage3 == EUsage.IGNORE)
            target_alpha3 = 1f;

        // For example, Alpha0 0.5 as NORMAL and Alpha1 0.2 as REVERSED, with the rest IGNORE,
        // gives 0.5 × 0.8 × 1 × 1 = 0.4.
        m_CurrentAlpha = target_alpha * target_alpha1 * target_alpha2 * target_alpha3;

        // Outside immediate mode it moves a Speed fraction toward the target per call: at 0.1 from
        // 0 to 1 that is 0.1, then 0.19. Values within 0.05 of 0 or 1 snap, so a fade ends after
        // finitely many steps.
        if (!m_ImmediateMode)
            m_CurrentAlpha = Mathf.Lerp(oldAlpha, m_CurrentAlpha, Speed);
        if (m_CurrentAlpha >= 0.95f)
            m_CurrentAlpha = 1.0f;
        if (m_CurrentAlpha <= 0.05f)
            m_CurrentAlpha = 0.0f;

        UpdateAlpha(transform, this, 0);
        
    }

    public void ForceUpdateAlpha()
    {
        UpdateAlpha(transform, this, 0);
    }

    /// <summary>
    /// Paints the computed alpha onto this object and, when Recursive is set, walks all descendants
    /// depth first. _This is the helper whose channels nested helpers derive from.
    /// </summary>
    private void UpdateAlpha(Transform _Parent, CUGuiFadeHelper _This, int _RecursionDepth)
    {
        // All sub widgets with a fade helper get derived values.
        if (_RecursionDepth > 0)
        {
            // The root's own helper is skipped by the depth check; any deeper helper takes over
            // its subtree, so the walk stops there.
            CUGuiFadeHelper fadeHelper = _Parent.GetComponent<CUGuiFadeHelper>();
            if (fadeHelper)
            {
                fadeHelper.SetDerivedValues(_This);
                return;
            }
        }

        // Update alpha value on Graphic
        var im = _Parent.GetComponent<Graphic>();
        if (im != null && _Parent.GetComponent<CUGuiIgnoredByFadeHelper>() == null)
        {
            var oldcolor = im.color;
            oldcolor.a = m_CurrentAlpha;
            im.color = oldcolor;
        }

        // enable or disable raycast for selectable elements
        if(m_AdjustRaycast)
        {
            // A CIgnoreRaycast filter is added on demand to objects with a Graphic or Selectable.
            if(im != null || _Parent.GetComponent<Selectable>() != null)
            {
                var filter = _Parent.GetComponent<CIgnoreRaycast>();
                if(filter == null)
                {
                    filter = _Parent.gameObject.AddComponent<CIgnoreRaycast>();
                }
                // After the snapping in UpdateAlphaValue, this is true only at a fully opaque
                // alpha of 1.
                filter.RaycastEnabled = m_CurrentAlpha > 0.95f;
            }
        }

        if (m_Recursive)
        {
            for (int i = 0; i < _Parent.childCount; ++i)
            {
                var child = _Parent.transform.GetChild(i);
                if (child != null && child.gameObject != null)
                {
                    UpdateAlpha(child, _This, _RecursionDepth + 1);
                }
            }
        }
   }

    /// <summary>
    /// Copies only the channels marked DERIVE or REVERSED_DERIVE, writing the fields directly so
    /// the property setters do not trigger an update. In immediate mode it recomputes at once;
    /// otherwise its own LateUpdate does.
    /// </summary>
    void SetDerivedValues(CUGuiFadeHelper _FadeHelper)
    {
        // Apply derived values.
        if (m_Usage0 == EUsage.DERIVE || m_Usage0 == EUsage.REVERSED_DERIVE)
            m_Alpha0 = _FadeHelper.Alpha0;

        if (m_Usage1 == EUsage.DERIVE || m_Usage1 == EUsage.REVERSED_DERIVE)
            m_Alpha1 = _FadeHelper.Alpha1;

        if (m_Usage2 == EUsage.DERIVE || m_Usage2 == EUsage.REVERSED_DERIVE)
            m_Alpha2 = _FadeHelper.Alpha2;

        if (m_Usage3 == EUsage.DERIVE || m_Usage3 == EUsage.REVERSED_DERIVE)
            m_Alpha3 = _FadeHelper.Alpha3;

        if (m_ImmediateMode)
            UpdateAlphaValue(true);
    }

    public void LateUpdate()
    {
        // Apply UpdateAlphavalue in LateUpdate to ensure,
        // that all changes are applied to rect transforms
        if (!m_ImmediateMode)
            UpdateAlphaValue(true);
    }

    // registry of all existing fade helpers
    private static HashSet<CUGuiFadeHelper> s_FadeHelpers = new HashSet<CUGuiFadeHelper>();

    /// <summary>
    /// The live set itself is returned, so callers see helpers added in Awake and removed in
    /// OnDestroy.
    /// </summary>
    public static HashSet<CUGuiFadeHelper> FadeHelpers
    {
        get { return s_FadeHelpers; }
    }

    public void Awake()
    {
        s_FadeHelpers.Add(this);
    }

    public void OnDestroy()
    {
        s_FadeHelpers.Remove(this);
    }
}
