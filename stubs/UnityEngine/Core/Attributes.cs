// Stand-in for Unity's script attributes; the stand-in's serializer reads SerializeField.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public sealed partial class SerializeField : Attribute { }
    public partial class PropertyAttribute : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public sealed partial class HideInInspector : Attribute { }
    public partial class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
    public partial class SpaceAttribute : PropertyAttribute { public SpaceAttribute() { } public SpaceAttribute(float height) { } }
    public partial class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
    public partial class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
    public partial class MinAttribute : PropertyAttribute { public MinAttribute(float min) { } }
    public partial class MultilineAttribute : PropertyAttribute { public MultilineAttribute() { } public MultilineAttribute(int lines) { } }
    public partial class TextAreaAttribute : PropertyAttribute { public TextAreaAttribute() { } public TextAreaAttribute(int minLines, int maxLines) { } }
    public sealed partial class ExecuteInEditMode : Attribute { }
    public sealed partial class ExecuteAlways : Attribute { }
    public sealed partial class DisallowMultipleComponent : Attribute { }
    public sealed partial class SelectionBase : Attribute { }
    public sealed partial class AddComponentMenu : Attribute { public AddComponentMenu(string menuName) { } public AddComponentMenu(string menuName, int order) { } }
    public sealed partial class ContextMenu : Attribute { public ContextMenu(string itemName) { } }
    public sealed partial class ContextMenuItemAttribute : PropertyAttribute { public ContextMenuItemAttribute(string name, string function) { } }
    public sealed partial class HelpURLAttribute : Attribute { public HelpURLAttribute(string url) { } }
    public sealed partial class CreateAssetMenuAttribute : Attribute { public string fileName { get; set; } public string menuName { get; set; } public int order { get; set; } }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed partial class RequireComponent : Attribute
    {
        /// <summary>
        /// Unity exposes the required types as public fields m_Type0, m_Type1 and m_Type2. This
        /// stub keeps them in one internal array instead.
        /// </summary>
        internal readonly Type[] m_Types;
        public RequireComponent(Type requiredComponent) { m_Types = new[] { requiredComponent }; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Types = new[] { requiredComponent, requiredComponent2 }; }
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Types = new[] { requiredComponent, requiredComponent2, requiredComponent3 }; }
    }
}

namespace UnityEngine.Rendering
{
    /// <summary>Stand-in for Unity's splash screen: the stand-in shows none, so it is always over.</summary>
    public static partial class SplashScreen
    {
        public static bool isFinished { get { return true; } }
    }
}
