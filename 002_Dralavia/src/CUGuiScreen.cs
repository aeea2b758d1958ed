using System;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Root of a uGUI canvas in a logic's scene. On Start it registers with the CLogicUGui that owns
/// its scene, which marks that logic's screens as initialised; events received through
/// CGuiCallbackReceiver then go to that logic.
/// </summary>
public class CUGuiScreen : CGuiCallbackReceiver
{
    // Multiplies the canvas scale on small screen devices (CLogicUGui.OnSmallScreenDevice).
    [SerializeField]
    private float m_SmallScreenAdjustFactor = 1.0f;

    // The events of the canvas' Selectables handed on through OnUGuiEvent; an event's flag is
    // 1 << (int)EventTriggerType.
    [SerializeField]
    private EUGuiEvents m_UGuiEvents = EUGuiEvents.PointerDown | EUGuiEvents.PointerClick;

    private CLogicUGui m_ParentLogic = null;

    private void Start()
    {
        ListenToSelectables();

        if (m_ParentLogic == null && CLogicManager.Instance != null)
        {
            CLogicUGui logic = CLogicManager.Instance.GetLogicBySceneName(gameObject.scene.name) as CLogicUGui;
            if (logic != null)
            {
                RegisterToLogic(logic);
            }
        }
    }

    /// <summary>
    /// Gives every Selectable under the canvas, inactive ones included, EventTrigger entries for the
    /// chosen events, which call OnUGuiEvent with the event type and the Selectable.
    /// </summary>
    private void ListenToSelectables()
    {
        foreach (Selectable selectable in GetComponentsInChildren<Selectable>(true))
        {
            EventTrigger trigger = selectable.GetComponent<EventTrigger>();
            if (trigger == null)
            {
                trigger = selectable.gameObject.AddComponent<EventTrigger>();
            }
            foreach (EventTriggerType type in Enum.GetValues(typeof(EventTriggerType)))
            {
                if ((m_UGuiEvents & (EUGuiEvents)(1 << (int)type)) != 0)
                {
                    Selectable source = selectable;
                    EventTriggerType eventType = type;
                    EventTrigger.Entry entry = new EventTrigger.Entry();
                    entry.eventID = eventType;
                    entry.callback.AddListener(data => OnUGuiEvent(eventType, source));
                    trigger.triggers.Add(entry);
                }
            }
        }
    }

    public void RegisterToLogic(CLogicUGui _Logic)
    {
        _Logic.AddScreen(this);
        _Logic.m_bScreenInit = true;
    }

    /// <summary>
    /// Only drops the link; the logic keeps the screen in its list (it caches that list).
    /// </summary>
    public void UnregisterFromLogic()
    {
        ParentLogic = null;
    }

    /// <summary>
    /// Called by the logic's OnEnd for each of its screens.
    /// </summary>
    public virtual void OnEnd()
    {
    }

    public CLogicUGui ParentLogic
    {
        get { return m_ParentLogic; }
        set
        {
            m_ParentLogic = value;
            GuiCallbackReceiver = value;
        }
    }

    public Canvas Canvas
    {
        get { return GetComponent<Canvas>(); }
    }

    public float SmallScreenAdjustFactor
    {
        get { return m_SmallScreenAdjustFactor; }
    }
}
