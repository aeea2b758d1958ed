// Stand-in for Unity's Component, Behaviour and MonoBehaviour: component access, enabled state, coroutines, Invoke.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public partial class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_Started;

        internal override bool IsAlive { get { return !m_Destroyed && !ReferenceEquals(m_GameObject, null) && !m_GameObject.m_Destroyed; } }
        internal override string GetNameInternal() { return ReferenceEquals(m_GameObject, null) ? base.GetNameInternal() : m_GameObject.name; }
        internal override void SetNameInternal(string value) { if (ReferenceEquals(m_GameObject, null)) base.SetNameInternal(value); else m_GameObject.name = value; }

        public GameObject gameObject { get { return m_GameObject; } }
        public Transform transform { get { return ReferenceEquals(m_GameObject, null) ? null : m_GameObject.m_Transform; } }
        public string tag { get { return m_GameObject.tag; } set { m_GameObject.tag = value; } }
        public bool CompareTag(string t) { return m_GameObject.CompareTag(t); }

        public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
        public Component GetComponent(Type type) { return m_GameObject.GetComponent(type); }
        public Component GetComponent(string type) { return m_GameObject.GetComponent(type); }
        public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
        public Component[] GetComponents(Type type) { return m_GameObject.GetComponents(type); }
        public void GetComponents<T>(List<T> results) { m_GameObject.GetComponents(results); }
        public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(); }
        public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
        public Component GetComponentInChildren(Type type) { return m_GameObject.GetComponentInChildren(type); }
        public T[] GetComponentsInChildren<T>() { return m_GameObject.GetComponentsInChildren<T>(); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentsInChildren<T>(includeInactive); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { m_GameObject.GetComponentsInChildren(includeInactive, results); }
        public void GetComponentsInChildren<T>(List<T> results) { m_GameObject.GetComponentsInChildren(results); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return m_GameObject.GetComponentsInChildren(type, includeInactive); }
        public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }
        public Component GetComponentInParent(Type type) { return m_GameObject.GetComponentInParent(type); }
        public T[] GetComponentsInParent<T>() { return m_GameObject.GetComponentsInParent<T>(); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return m_GameObject.GetComponentsInParent<T>(includeInactive); }

        public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
        public void SendMessage(string methodName, object value) { m_GameObject.SendMessage(methodName, value); }
        public void SendMessage(string methodName, SendMessageOptions options) { m_GameObject.SendMessage(methodName, options); }
        public void SendMessage(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessage(methodName, value, options); }
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.SendMessageUpwards(methodName, value, options); }
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) { m_GameObject.BroadcastMessage(methodName, value, options); }
    }

    public partial class Behaviour : Component
    {
        internal bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (IsAlive && m_Awoken && m_GameObject.activeInHierarchy) World.SetEnabledMessages(this, value);
            }
        }

        public bool isActiveAndEnabled { get { return IsAlive && m_Enabled && m_GameObject.activeInHierarchy; } }
    }

    public partial class MonoBehaviour : Behaviour
    {
        public bool useGUILayout { get; set; }

        public Coroutine StartCoroutine(IEnumerator routine) { return Coroutines.Start(this, routine, null); }
        public Coroutine StartCoroutine(string methodName) { return StartCoroutine(methodName, null); }

        public Coroutine StartCoroutine(string methodName, object value)
        {
            IEnumerator routine = Messages.Invoke(this, methodName, value) as IEnumerator;
            return routine == null ? null : Coroutines.Start(this, routine, methodName);
        }

        public void StopCoroutine(IEnumerator routine) { Coroutines.Stop(this, routine); }
        public void StopCoroutine(Coroutine routine) { Coroutines.Stop(this, routine); }
        public void StopCoroutine(string methodName) { Coroutines.Stop(this, methodName); }
        public void StopAllCoroutines() { Coroutines.StopAll(this); }

        public void Invoke(string methodName, float time) { Invokes.Add(this, methodName, time, -1f); }
        public void InvokeRepeating(string methodName, float time, float repeatRate) { Invokes.Add(this, methodName, time, repeatRate); }
        public void CancelInvoke() { Invokes.Cancel(this, null); }
        public void CancelInvoke(string methodName) { Invokes.Cancel(this, methodName); }
        public bool IsInvoking() { return Invokes.IsInvoking(this, null); }
        public bool IsInvoking(string methodName) { return Invokes.IsInvoking(this, methodName); }

        public static void print(object message) { Debug.Log(message); }
    }
}
