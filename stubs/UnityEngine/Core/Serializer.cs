// Part of the engine stand-in: what Unity's serializer does to a component's fields (defaults, copies on Instantiate).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Serializer
    {
        const BindingFlags Flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
        static readonly Dictionary<Type, FieldInfo[]> s_Fields = new Dictionary<Type, FieldInfo[]>();

        /// <summary>The fields Unity serializes: public or [SerializeField], not static, const, readonly or [NonSerialized].</summary>
        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (s_Fields.TryGetValue(type, out FieldInfo[] fields)) return fields;
            var list = new List<FieldInfo>();
            for (Type t = type; t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(Flags))
                    if (t.Assembly == typeof(Object).Assembly)
                    {
                        // The stand-in's own components keep their state in plain fields: all of it is copied.
                        if (t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour) && t != typeof(Transform) && !f.IsLiteral)
                            list.Add(f);
                    }
                    else if (!f.IsInitOnly && !f.IsNotSerialized && !f.IsLiteral
                        && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType))
                        list.Add(f);
            return s_Fields[type] = list.ToArray();
        }

        static bool IsSerializableType(Type t)
        {
            // Arrays and lists recurse into their element type, so a jagged array or a List of
            // Lists counts as serializable here, while Unity skips such nested collections.
            if (t.IsArray) return t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return IsSerializableType(t.GetGenericArguments()[0]);
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t)) return true;
            if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsGenericType) return false;
            return t.IsValueType ? t.Namespace == "UnityEngine" || t.IsSerializable : t.IsSerializable && !t.IsAbstract;
        }

        static bool IsPlainClass(Type t)
        {
            return !t.IsValueType && !t.IsArray && t != typeof(string) && !typeof(Object).IsAssignableFrom(t)
                && !(t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>));
        }

        /// <summary>Strings empty, arrays and lists empty, [Serializable] classes new, as after deserialization.</summary>
        internal static void FillDefaults(object target) { FillDefaults(target, 0); }

        static void FillDefaults(object target, int depth)
        {
            // Filling stops after eight levels of nesting (depths 0 to 7), where Unity's
            // serializer goes ten levels deep.
            if (depth > 7) return;
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                Type t = f.FieldType;
                object value = f.GetValue(target);
                if (value == null)
                {
                    if (t == typeof(string)) value = string.Empty;
                    else if (t.IsArray) value = Array.CreateInstance(t.GetElementType(), 0);
                    else if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) value = Activator.CreateInstance(t);
                    else if (IsPlainClass(t) && t.GetConstructor(Type.EmptyTypes) != null) value = Activator.CreateInstance(t);
                    f.SetValue(target, value);
                }
                if (value != null && IsPlainClass(t)) FillDefaults(value, depth + 1);
            }
        }

        /// <summary>Copies the serialized state of src into dst; references into the copied tree go to the copies.</summary>
        internal static void CopySerialized(Component src, Component dst, Dictionary<object, object> map)
        {
            if (src is Behaviour sb) ((Behaviour)dst).m_Enabled = sb.m_Enabled;
            CopyFields(src, dst, map, 0);
        }

        static void CopyFields(object src, object dst, Dictionary<object, object> map, int depth)
        {
            foreach (FieldInfo f in SerializedFields(src.GetType())) f.SetValue(dst, CopyValue(f.GetValue(src), f.FieldType, map, depth));
        }

        static object CopyValue(object value, Type type, Dictionary<object, object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out object m) ? m : o;
            if (value is string || type.IsPrimitive || type.IsEnum) return value;
            if (depth > 7) return value;
            if (value is Array arr)
            {
                Type et = type.GetElementType() ?? value.GetType().GetElementType();
                Array copy = Array.CreateInstance(et, arr.Length);
                for (int i = 0; i < arr.Length; i++) copy.SetValue(CopyValue(arr.GetValue(i), et, map, depth + 1), i);
                return copy;
            }
            if (value is IDictionary dict)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(value.GetType());
                foreach (DictionaryEntry e in dict) copy[e.Key] = CopyValue(e.Value, typeof(object), map, depth + 1);
                return copy;
            }
            if (value is IList list && value.GetType().IsGenericType)
            {
                Type et = value.GetType().GetGenericArguments()[0];
                IList copy = (IList)Activator.CreateInstance(value.GetType());
                foreach (object e in list) copy.Add(CopyValue(e, et, map, depth + 1));
                return copy;
            }
            if (value.GetType().IsValueType && value.GetType().Namespace == "UnityEngine") return value;
            if (value is Delegate || value.GetType().Assembly == typeof(object).Assembly && !(value is IList)) return value;
            object clone = value.GetType().IsValueType ? value : Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, clone, map, depth + 1);
            return clone;
        }

        /// <summary>Instantiate of an asset that is not a GameObject or component (a Material, a ScriptableObject...).</summary>
        internal static Object CloneAsset(Object original)
        {
            // This is a shallow MemberwiseClone, so arrays, lists and nested serializable objects
            // stay shared with the original, unlike Unity, whose Instantiate of an asset copies
            // its serialized fields by value.
            Object copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }
    }
}
