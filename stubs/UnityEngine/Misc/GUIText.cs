// Stands in for Unity's legacy GUIText: a text shown at a viewport position; only the text is kept.
namespace UnityEngine
{
    public partial class GUIText : Behaviour
    {
        public string text { get; set; } = string.Empty;
    }
}
