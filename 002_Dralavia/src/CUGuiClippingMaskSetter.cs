/*
 * Raises NeedsApply on the nearest parent CUGuiClippingMask, retrying each Update until such a
 * parent exists, then stops retrying.
 */
using UnityEngine;
using UnityEngine.UI;

public class CUGuiClippingMaskSetter : MonoBehaviour
{
    private bool m_CouldApply;

    void Awake()
    {
        TryApply();
    }

    void TryApply()
    {
        CUGuiClippingMask parent = GetComponentInParent<CUGuiClippingMask>();
        if (parent != null)
        {
            parent.NeedsApply = true;
            m_CouldApply = true;
        }
    }

    void Update()
    {
        if (!m_CouldApply)
        {
            TryApply();
        }
    }
}
