// Stands in for Unity's UI controls: Selectable, Button (a click runs onClick) and Toggle (isOn with onValueChanged).
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public partial class Selectable : UIBehaviour
    {
        public bool interactable { get; set; } = true;

        public virtual bool IsInteractable() { return interactable; }
    }

    public partial class Button : Selectable
    {
        [System.Serializable]
        public partial class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; set; } = new ButtonClickedEvent();

        /// <summary>A click on an active, interactable button runs its onClick listeners.</summary>
        public virtual void OnPointerClick(PointerEventData eventData)
        {
            if (IsActive() && IsInteractable()) onClick.Invoke();
        }
    }

    public partial class Toggle : Selectable
    {
        [System.Serializable]
        public partial class ToggleEvent : UnityEvent<bool> { }

        bool m_IsOn;

        public ToggleEvent onValueChanged { get; set; } = new ToggleEvent();

        public bool isOn
        {
            get { return m_IsOn; }
            set
            {
                if (m_IsOn == value) return;
                m_IsOn = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}
