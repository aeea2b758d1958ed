// Stands in for Unity's UnityEngine.EventSystems: UIBehaviour, EventSystem (selection), EventTrigger and the event data.
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.EventSystems
{
    public enum EventTriggerType
    {
        PointerEnter, PointerExit, PointerDown, PointerUp, PointerClick, Drag, Drop, Scroll, UpdateSelected,
        Select, Deselect, Move, InitializePotentialDrag, BeginDrag, EndDrag, Submit, Cancel
    }

    public abstract partial class UIBehaviour : MonoBehaviour
    {
        public virtual bool IsActive() { return isActiveAndEnabled; }
    }

    public partial class EventSystem : UIBehaviour
    {
        /// <summary>The active, enabled event system (the first found).</summary>
        public static EventSystem current { get { return FindObjectOfType<EventSystem>(); } }

        public GameObject currentSelectedGameObject { get; private set; }

        /// <summary>
        /// This stub only stores the object; Unity's also sends deselect to the old selection and
        /// select to the new one.
        /// </summary>
        public void SetSelectedGameObject(GameObject selected) { currentSelectedGameObject = selected; }
    }

    public partial class BaseEventData
    {
        /// <summary>
        /// This stub drops the event system; Unity's keeps it, and the data's selection and input
        /// module come from it.
        /// </summary>
        public BaseEventData(EventSystem eventSystem) { }
    }

    public partial class PointerEventData : BaseEventData
    {
        public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
    }

    /// <summary>Runs the callbacks of its entries whose event id matches the event it receives.</summary>
    public partial class EventTrigger : MonoBehaviour
    {
        [System.Serializable]
        public partial class TriggerEvent : UnityEvent<BaseEventData> { }

        [System.Serializable]
        public partial class Entry
        {
            public EventTriggerType eventID = EventTriggerType.PointerClick;
            public TriggerEvent callback = new TriggerEvent();
        }

        public List<Entry> triggers = new List<Entry>();

        void Execute(EventTriggerType id, BaseEventData eventData)
        {
            foreach (Entry e in triggers.ToArray())
                if (e.eventID == id && e.callback != null) e.callback.Invoke(eventData);
        }

        public virtual void OnPointerDown(PointerEventData eventData) { Execute(EventTriggerType.PointerDown, eventData); }
        public virtual void OnPointerUp(PointerEventData eventData) { Execute(EventTriggerType.PointerUp, eventData); }
        public virtual void OnPointerClick(PointerEventData eventData) { Execute(EventTriggerType.PointerClick, eventData); }
        public virtual void OnSelect(BaseEventData eventData) { Execute(EventTriggerType.Select, eventData); }
        public virtual void OnSubmit(BaseEventData eventData) { Execute(EventTriggerType.Submit, eventData); }
    }
}
