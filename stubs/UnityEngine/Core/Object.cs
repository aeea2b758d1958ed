// Stand-in for Unity's UnityEngine.Object: Unity's null, names, Instantiate, Destroy and the object finders.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }

    public partial class Object
    {
        static int s_NextId;
        internal bool m_Destroyed;
        readonly int m_Id = ++s_NextId;
        string m_Name = string.Empty;

        public HideFlags hideFlags { get; set; }

        public string name
        {
            get { return GetNameInternal(); }
            set { SetNameInternal(value); }
        }

        internal virtual string GetNameInternal() { return m_Name; }
        internal virtual void SetNameInternal(string value) { m_Name = value ?? string.Empty; }

        /// <summary>False once destroyed; a component made with new and never added to an object is false too.</summary>
        internal virtual bool IsAlive { get { return !m_Destroyed; } }

        public int GetInstanceID() { return m_Id; }

        /// <summary>
        /// Gives the short type name, as in "Cube (GameObject)", while Unity gives the full one,
        /// "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() { return name + " (" + GetType().Name + ")"; }
        public override bool Equals(object other) { return this == (other as Object) && (other == null || other is Object); }
        public override int GetHashCode() { return m_Id; }

        static bool IsNull(Object o) { return ReferenceEquals(o, null) || !o.IsAlive; }

        public static implicit operator bool(Object o) { return !IsNull(o); }

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn) return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) { return !(a == b); }

        // --- Instantiate -------------------------------------------------------------------
        public static Object Instantiate(Object original) { return World.Instantiate(original, null, null, null, false); }
        public static Object Instantiate(Object original, Transform parent) { return World.Instantiate(original, parent, null, null, false); }
        public static Object Instantiate(Object original, Transform parent, bool instantiateInWorldSpace) { return World.Instantiate(original, parent, null, null, instantiateInWorldSpace); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) { return World.Instantiate(original, null, position, rotation, true); }
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation, Transform parent) { return World.Instantiate(original, parent, position, rotation, true); }
        public static T Instantiate<T>(T original) where T : Object { return (T)World.Instantiate(original, null, null, null, false); }
        public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)World.Instantiate(original, parent, null, null, false); }
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object { return (T)World.Instantiate(original, parent, null, null, worldPositionStays); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object { return (T)World.Instantiate(original, null, position, rotation, true); }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object { return (T)World.Instantiate(original, parent, position, rotation, true); }

        // --- Destroy -----------------------------------------------------------------------
        public static void Destroy(Object obj) { Destroy(obj, 0f); }
        public static void Destroy(Object obj, float t) { if (obj) World.QueueDestroy(obj, t); }
        public static void DestroyImmediate(Object obj) { DestroyImmediate(obj, false); }
        /// <summary>
        /// allowDestroyingAssets is ignored, whereas Unity refuses, with an error, to destroy an
        /// asset unless it is true.
        /// </summary>
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets) { if (!ReferenceEquals(obj, null) && !obj.m_Destroyed) World.DestroyNow(obj); }
        public static void DestroyObject(Object obj) { Destroy(obj); }
        public static void DestroyObject(Object obj, float t) { Destroy(obj, t); }

        public static void DontDestroyOnLoad(Object target) { World.DontDestroyOnLoad(target); }

        // --- Finders -----------------------------------------------------------------------
        public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
        public static T[] FindObjectsOfType<T>() where T : Object { return World.FindObjects(typeof(T)).Cast<T>().ToArray(); }
        public static Object FindObjectOfType(Type type) { return World.FindObjects(type).FirstOrDefault(); }
        public static Object[] FindObjectsOfType(Type type) { return World.FindObjects(type).ToArray(); }
    }
}
