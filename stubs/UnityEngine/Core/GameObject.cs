// Stand-in for Unity's GameObject: components, activation, tags, layers, messages and the finders by name/tag.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

    public partial class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal Transform m_Transform;
        internal bool m_ActiveSelf = true;
        internal Scene m_Scene;
        internal bool m_IsAsset;

        public GameObject() : this("New Game Object") { }
        public GameObject(string name) : this(name, new Type[0]) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            m_Transform = World.AttachComponent(this, typeof(Transform), false) as Transform;
            World.Register(this);
            foreach (Type t in components) AddComponent(t);
        }

        /// <summary>Used by the prefab loader: an object of no scene that never runs messages.</summary>
        internal GameObject(string name, bool asset)
        {
            this.name = name;
            m_IsAsset = asset;
            m_Transform = World.AttachComponent(this, typeof(Transform), false) as Transform;
            if (!asset) World.Register(this);
        }

        public Transform transform { get { return m_Transform; } }
        public GameObject gameObject { get { return this; } }
        /// <summary>
        /// Any int is kept here. Unity accepts only layers 0 to 31 and logs an error otherwise.
        /// </summary>
        public int layer { get; set; }
        /// <summary>
        /// Any string is accepted here. Unity throws when the tag is not defined in the tag
        /// manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        public bool isStatic { get; set; }
        public Scene scene { get { return m_Scene; } }
        public bool activeSelf { get { return m_ActiveSelf; } }
        [Obsolete] public bool active { get { return activeInHierarchy; } set { SetActive(value); } }

        public bool activeInHierarchy
        {
            get
            {
                if (m_Destroyed || m_IsAsset) return false;
                for (Transform t = m_Transform; t != null; t = t.m_Parent)
                    if (!t.m_GameObject.m_ActiveSelf) return false;
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            bool before = activeInHierarchy;
            m_ActiveSelf = value;
            World.OnHierarchyActiveChanged(this, before);
        }

        [Obsolete] public void SetActiveRecursively(bool state) { foreach (Transform t in World.SelfAndDescendants(m_Transform).ToList()) t.m_GameObject.SetActive(state); }

        public bool CompareTag(string t) { return tag == t; }

        // --- Components --------------------------------------------------------------------
        public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
        public Component AddComponent(Type componentType) { return World.AttachComponent(this, componentType, true); }

        public T GetComponent<T>() { return (T)(object)GetComponent(typeof(T)); }
        public Component GetComponent(Type type) { return m_Components.FirstOrDefault(c => c.IsAlive && type.IsInstanceOfType(c)); }
        public Component GetComponent(string type) { return m_Components.FirstOrDefault(c => c.IsAlive && c.GetType().Name == type); }
        public T[] GetComponents<T>() { return m_Components.Where(c => c.IsAlive && c is T).Cast<T>().ToArray(); }
        public Component[] GetComponents(Type type) { return m_Components.Where(c => c.IsAlive && type.IsInstanceOfType(c)).ToArray(); }
        public void GetComponents<T>(List<T> results) { results.Clear(); results.AddRange(GetComponents<T>()); }

        public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
        public T GetComponentInChildren<T>(bool includeInactive) { return GetComponentsInChildren<T>(includeInactive).FirstOrDefault(); }
        public Component GetComponentInChildren(Type type) { return GetComponentInChildren(type, false); }
        public Component GetComponentInChildren(Type type, bool includeInactive) { return World.InChildren(this, type, includeInactive).FirstOrDefault(); }
        public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
        public T[] GetComponentsInChildren<T>(bool includeInactive) { return World.InChildren(this, typeof(T), includeInactive).Cast<T>().ToArray(); }
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> results) { results.Clear(); results.AddRange(GetComponentsInChildren<T>(includeInactive)); }
        public void GetComponentsInChildren<T>(List<T> results) { GetComponentsInChildren(false, results); }
        public Component[] GetComponentsInChildren(Type type, bool includeInactive = false) { return World.InChildren(this, type, includeInactive).ToArray(); }

        public T GetComponentInParent<T>() { return GetComponentsInParent<T>(false).FirstOrDefault(); }
        public Component GetComponentInParent(Type type) { return World.InParents(this, type, false).FirstOrDefault(); }
        public T[] GetComponentsInParent<T>() { return GetComponentsInParent<T>(false); }
        public T[] GetComponentsInParent<T>(bool includeInactive) { return World.InParents(this, typeof(T), includeInactive).Cast<T>().ToArray(); }

        // --- Messages ----------------------------------------------------------------------
        public void SendMessage(string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
        public void SendMessage(string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }

        public void SendMessage(string methodName, object value, SendMessageOptions options)
        {
            if (!SendMessageInternal(methodName, value) && options == SendMessageOptions.RequireReceiver)
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
        }

        /// <summary>
        /// The options argument is ignored here, so no error is logged when nothing receives the
        /// message. Unity logs one under RequireReceiver.
        /// </summary>
        public void SendMessageUpwards(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            for (Transform t = m_Transform; t != null; t = t.m_Parent) t.m_GameObject.SendMessageInternal(methodName, value);
        }

        /// <summary>
        /// The options argument is ignored here too, so a missing receiver is never reported,
        /// unlike in Unity.
        /// </summary>
        public void BroadcastMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
        {
            foreach (Transform t in World.SelfAndDescendants(m_Transform).ToList())
                if (t.m_GameObject.activeInHierarchy) t.m_GameObject.SendMessageInternal(methodName, value);
        }

        /// <summary>Calls the method by name on every MonoBehaviour of this object; true when one had it.</summary>
        internal bool SendMessageInternal(string methodName, object arg)
        {
            bool found = false;
            foreach (Component c in m_Components.ToArray())
            {
                if (c is MonoBehaviour && c.IsAlive && Messages.Call(c, methodName, arg)) found = true;
            }
            return found;
        }

        // --- Finders -----------------------------------------------------------------------
        public static GameObject Find(string name)
        {
            if (name.Contains("/"))
            {
                string trimmed = name.TrimStart('/');
                int slash = trimmed.IndexOf('/');
                string rootName = slash < 0 ? trimmed : trimmed.Substring(0, slash);
                foreach (GameObject root in World.LiveObjects().Where(g => g.m_Transform.m_Parent == null && g.name == rootName && g.activeInHierarchy))
                {
                    if (slash < 0) return root;
                    Transform t = root.transform.Find(trimmed.Substring(slash + 1));
                    if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
                }
                return null;
            }
            return World.LiveObjects().FirstOrDefault(g => g.name == name && g.activeInHierarchy);
        }

        public static GameObject FindWithTag(string tag) { return FindGameObjectWithTag(tag); }
        /// <summary>
        /// An undefined tag just finds nothing here. Unity throws for it.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) { return World.LiveObjects().FirstOrDefault(g => g.tag == tag && g.activeInHierarchy); }
        public static GameObject[] FindGameObjectsWithTag(string tag) { return World.LiveObjects().Where(g => g.tag == tag && g.activeInHierarchy).ToArray(); }
    }
}
