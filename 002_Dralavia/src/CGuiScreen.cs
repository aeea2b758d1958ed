using UnityEngine;

/// <summary>
/// Drives the tk2d GUI under its camera object: once a frame it clears the button priority of the
/// last frame and runs ScreenUpdate and ScreenPostUpdate down from its root elements. A screen held
/// by a CLogicGui is run by that logic; otherwise it runs itself. Button events bubbling up to the
/// screen go to its logic.
/// </summary>
public class CGuiScreen : CGuiCallbackReceiver
{
    // Clipping treats a screen without camera adjustment as scaled by the GUI scaling factor.
    [SerializeField]
    private bool m_bDoCamAdjustment = false;

    private CLogicGui m_ParentLogic = null;

    private void Update()
    {
        if (m_ParentLogic == null)
        {
            ScreenUpdate();
        }
    }

    public void ScreenUpdate()
    {
        // Below any button priority, so the first button over in this frame takes it.
        CGuiButton.HighestPriority = float.MinValue;
        CGuiButton.HighestPriorityButton = null;

        foreach (CGuiElement element in GetRootElements())
        {
            element.ScreenUpdate();
        }
        foreach (CGuiElement element in GetRootElements())
        {
            element.ScreenPostUpdate(null);
        }
    }

    public void OnResolutionChanged()
    {
        foreach (CGuiElement element in GetRootElements())
        {
            element.OnResolutionChangedRecursive();
        }
    }

    public Vector2 GetGuiScalingFactor()
    {
        if (CGuiManager.Instance != null)
        {
            return CGuiManager.Instance.TargetGuiScalingFactor;
        }
        return Vector2.one;
    }

    public Vector3 GetCorrectionFactor()
    {
        if (CGuiManager.Instance != null)
        {
            return CGuiManager.Instance.BaseCorrectionFactor;
        }
        return Vector3.one;
    }

    // The root elements are the elements on the direct children of the camera object.
    private System.Collections.Generic.List<CGuiElement> GetRootElements()
    {
        System.Collections.Generic.List<CGuiElement> elements = new System.Collections.Generic.List<CGuiElement>();
        for (int i = 0; i < transform.childCount; ++i)
        {
            CGuiElement element = transform.GetChild(i).GetComponent<CGuiElement>();
            if (element != null && element.gameObject.activeInHierarchy)
            {
                elements.Add(element);
            }
        }
        return elements;
    }

    public bool DoCamAdjustment
    {
        get { return m_bDoCamAdjustment; }
        set { m_bDoCamAdjustment = value; }
    }

    public Camera GuiCamera
    {
        get { return GetComponent<Camera>(); }
    }

    public int Layer
    {
        get { return gameObject.layer; }
    }

    public CLogicGui ParentLogic
    {
        get { return m_ParentLogic; }
        set
        {
            m_ParentLogic = value;
            GuiCallbackReceiver = value;
        }
    }
}
