/*
 * Passes Unity's OnBecameVisible and OnBecameInvisible callbacks for this object's renderer on as
 * a bool event, true for visible and false for invisible. AddListener creates the event on first
 * use. Until then the callbacks do nothing, and RemoveListener returns without effect.
 */
using UnityEngine;
using System.Reflection;

[Obfuscation(Exclude = true)]
public class CVisible : MonoBehaviour
{
    public class VisibleEvent : UnityEngine.Events.UnityEvent<bool>
    {
    }

    private VisibleEvent m_VisibleEvent = null;


    public void AddListener(UnityEngine.Events.UnityAction<bool> listener)
    {
        if (m_VisibleEvent == null)
        {
            m_VisibleEvent = new VisibleEvent();
        }

        m_VisibleEvent.AddListener(listener);
    }

    public void RemoveListener(UnityEngine.Events.UnityAction<bool> listener)
    {
        if (m_VisibleEvent == null)
        {
            return;
        }

        m_VisibleEvent.RemoveListener(listener);
    }

    private void OnBecameVisible()
    {
        if (m_VisibleEvent == null)
        {
            return;
        }

        m_VisibleEvent.Invoke(true);
    }

    private void OnBecameInvisible()
    {
        if (m_VisibleEvent == null)
        {
            return;
        }

        m_VisibleEvent.Invoke(false);
    }
}
