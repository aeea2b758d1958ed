// Stands in for Unity's Profiling.Profiler, Serialization.FormerlySerializedAs, Assertions.Assert and SocialPlatforms (imported by the code).
using System;

namespace UnityEngine.Profiling
{
    public static partial class Profiler
    {
        public static void BeginSample(string name) { }
        public static void EndSample() { }
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public partial class FormerlySerializedAsAttribute : Attribute
    {
        public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
        public string oldName { get; }
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>A failed assertion is logged as an error, as the engine does by default.</summary>
    public static partial class Assert
    {
        public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
        public static void IsFalse(bool condition, string message = null) { if (condition) Fail("Value was True", message); }

        static void Fail(string what, string message)
        {
            Debug.LogError("Assertion failed. " + what + (string.IsNullOrEmpty(message) ? "" : "\n" + message));
        }
    }
}

namespace UnityEngine.SocialPlatforms
{
    public partial interface ISocialPlatform
    {
    }
}
