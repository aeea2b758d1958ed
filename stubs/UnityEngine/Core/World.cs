// Part of the engine stand-in: the live objects, their lifecycle messages, Instantiate and Destroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    internal static partial class World
    {
        internal static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<(Object obj, float time)> s_PendingDestroy = new List<(Object, float)>();

        internal static void Register(GameObject go)
        {
            go.m_Scene = SceneManager.GetActiveScene();
            s_Objects.Add(go);
        }

        internal static IEnumerable<GameObject> LiveObjects() { return s_Objects.Where(g => g.IsAlive).ToList(); }

        internal static IEnumerable<Object> FindObjects(Type type)
        {
            if (typeof(GameObject).IsAssignableFrom(type))
                return s_Objects.Where(g => g.IsAlive && g.activeInHierarchy).Cast<Object>().ToList();
            return s_Objects.Where(g => g.IsAlive && g.activeInHierarchy)
                .SelectMany(g => g.m_Components)
                .Where(c => c.IsAlive && type.IsInstanceOfType(c))
                .Cast<Object>().ToList();
        }

        internal static IEnumerable<Transform> SelfAndDescendants(Transform t)
        {
            yield return t;
            foreach (Transform c in t.m_Children.ToArray())
                foreach (Transform d in SelfAndDescendants(c)) yield return d;
        }

        internal static IEnumerable<Component> InChildren(GameObject go, Type type, bool includeInactive)
        {
            return SelfAndDescendants(go.m_Transform)
                .Where(t => includeInactive || t.m_GameObject.activeInHierarchy || go.m_IsAsset)
                .SelectMany(t => t.m_GameObject.m_Components)
                .Where(c => c.IsAlive && type.IsInstanceOfType(c)).ToList();
        }

        internal static IEnumerable<Component> InParents(GameObject go, Type type, bool includeInactive)
        {
            var list = new List<Component>();
            for (Transform t = go.m_Transform; t != null; t = t.m_Parent)
                if (includeInactive || t.m_GameObject.activeInHierarchy || go.m_IsAsset)
                    list.AddRange(t.m_GameObject.m_Components.Where(c => c.IsAlive && type.IsInstanceOfType(c)));
            return list;
        }

        // --- Components and lifecycle --------------------------------------------------------
        internal static Component AttachComponent(GameObject go, Type type, bool lifecycle)
        {
            if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
            {
                Debug.LogError("AddComponent: " + type + " is not a component type");
                return null;
            }
            foreach (RequireComponent req in type.GetCustomAttributes(typeof(RequireComponent), true))
                foreach (Type t in req.m_Types)
                    if (t != null && go.GetComponent(t) == null && !t.IsAbstract) AttachComponent(go, t, lifecycle);
            Component c = (Component)Activator.CreateInstance(type, true);
            if (c.m_Destroyed) return null;
            c.m_GameObject = go;
            go.m_Components.Add(c);
            (c as RectTransform)?.Adopt();
            Serializer.FillDefaults(c);
            if (lifecycle && go.activeInHierarchy) Awaken(c);
            return c;
        }

        /// <summary>Awake and OnEnable of one component whose object has become active.</summary>
        internal static void Awaken(Component c)
        {
            if (!c.m_Awoken)
            {
                c.m_Awoken = true;
                if (c is MonoBehaviour) Messages.Call(c, "Awake", null);
            }
            if (c.IsAlive && c is Behaviour b && b.m_Enabled && c.m_GameObject.activeInHierarchy) SetEnabledMessages(b, true);
        }

        internal static void SetEnabledMessages(Behaviour b, bool enabled)
        {
            if (!(b is MonoBehaviour)) return;
            if (!enabled) Coroutines.OnDisabled(b);
            Messages.Call(b, enabled ? "OnEnable" : "OnDisable", null);
        }

        internal static void OnHierarchyActiveChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy;
            if (now == wasActive) return;
            foreach (Transform t in SelfAndDescendants(go.m_Transform).ToList())
            {
                GameObject g = t.m_GameObject;
                if (g != go && !g.m_ActiveSelf) continue;
                if (now && !g.activeInHierarchy) continue;
                foreach (Component c in g.m_Components.ToArray())
                {
                    if (!c.IsAlive) continue;
                    if (now) Awaken(c);
                    else if (c is MonoBehaviour mb)
                    {
                        Coroutines.StopAll(mb);
                        if (mb.m_Enabled && mb.m_Awoken) SetEnabledMessages(mb, false);
                    }
                }
            }
        }

        // --- Destroy -------------------------------------------------------------------------
        internal static void QueueDestroy(Object obj, float delay) { s_PendingDestroy.Add((obj, Time.time + delay)); }

        /// <summary>
        /// The frame loop calls this after LateUpdate, rendering and end-of-frame coroutines, which
        /// is later than Unity, where a due Destroy happens after the Update loop but before
        /// rendering.
        /// </summary>
        internal static void ProcessDestroys(bool endOfFrame)
        {
            var due = s_PendingDestroy.Where(p => p.time <= Time.time).ToList();
            foreach (var p in due) s_PendingDestroy.Remove(p);
            foreach (var p in due) if (!p.obj.m_Destroyed) DestroyNow(p.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            // Destroying a Transform destroys its whole GameObject here, while Unity refuses and
            // logs an error that asks for the GameObject to be destroyed instead.
            if (obj is Transform tr) obj = tr.m_GameObject;
            if (obj is GameObject go)
            {
                foreach (Transform t in SelfAndDescendants(go.m_Transform).Reverse().ToList()) DestroyOne(t.m_GameObject);
                if (go.m_Transform.m_Parent != null) go.m_Transform.m_Parent.m_Children.Remove(go.m_Transform);
            }
            else if (obj is Component c)
            {
                // A component is removed even when another component on the object names its type
                // in RequireComponent, which Unity refuses to do.
                DestroyComponent(c, c.m_GameObject != null && c.m_GameObject.activeInHierarchy);
                if (c.m_GameObject != null) c.m_GameObject.m_Components.Remove(c);
            }
            else obj.m_Destroyed = true;
        }

        static void DestroyOne(GameObject go)
        {
            bool active = go.activeInHierarchy;
            foreach (Component c in go.m_Components.ToArray()) DestroyComponent(c, active);
            go.m_Destroyed = true;
            s_Objects.Remove(go);
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.m_Destroyed) return;
            if (c is MonoBehaviour mb)
            {
                Coroutines.StopAll(mb);
                Invokes.Cancel(mb, null);
                if (active && mb.m_Awoken && mb.m_Enabled) Messages.Call(mb, "OnDisable", null);
                if (mb.m_Awoken) Messages.Call(mb, "OnDestroy", null);
            }
            c.m_Destroyed = true;
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target is Component c ? c.m_GameObject : target as GameObject;
            if (go == null) return;
            // A child object moves its whole root hierarchy to the DontDestroyOnLoad scene,
            // whereas Unity accepts only root objects or components on them and warns otherwise.
            MoveToScene(go.m_Transform.root.m_GameObject, SceneManager.DontDestroyOnLoadScene);
        }

        internal static void MoveToScene(GameObject go, Scene scene)
        {
            foreach (Transform t in SelfAndDescendants(go.m_Transform)) t.m_GameObject.m_Scene = scene;
        }

        // --- Instantiate ---------------------------------------------------------------------
        internal static Object Instantiate(Object original, Transform parent, Vector3? position, Quaternion? rotation, bool worldSpace)
        {
            if (!original) throw new ArgumentException("The Object you want to instantiate is null.");
            if (!(original is GameObject) && !(original is Component))
                return Serializer.CloneAsset(original);
            GameObject source = original is Component oc ? oc.m_GameObject : (GameObject)original;
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(source, map);
            clone.name = source.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Key is Component src) Serializer.CopySerialized(src, (Component)pair.Value, map);
            Transform ct = clone.m_Transform;
            if (parent != null) ct.SetParent(parent, worldSpace);
            if (position.HasValue) ct.position = position.Value;
            if (rotation.HasValue) ct.rotation = rotation.Value;
            if (clone.activeInHierarchy)
            {
                foreach (Transform t in SelfAndDescendants(ct).ToList())
                    if (t.m_GameObject.activeInHierarchy)
                        foreach (Component c in t.m_GameObject.m_Components.ToArray()) if (c.IsAlive) Awaken(c);
            }
            return original is Component ? (Object)map[original] : clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = new GameObject(src.name) { layer = src.layer, tag = src.tag, isStatic = src.isStatic };
            go.m_ActiveSelf = src.m_ActiveSelf;
            if (src.m_Transform is RectTransform) AttachComponent(go, typeof(RectTransform), false);
            map[src] = go;
            map[src.m_Transform] = go.m_Transform;
            go.m_Transform.localPosition = src.m_Transform.localPosition;
            go.m_Transform.localRotation = src.m_Transform.localRotation;
            go.m_Transform.localScale = src.m_Transform.localScale;
            foreach (Component c in src.m_Components)
            {
                if (c is Transform || !c.IsAlive) continue;
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                copy.m_GameObject = go;
                go.m_Components.Add(copy);
                map[c] = copy;
            }
            foreach (Transform child in src.m_Transform.m_Children)
            {
                GameObject cc = CloneTree(child.m_GameObject, map);
                cc.m_Transform.m_Parent = go.m_Transform;
                go.m_Transform.m_Children.Add(cc.m_Transform);
            }
            return go;
        }
    }
}
