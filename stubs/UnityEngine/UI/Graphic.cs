// Stands in for Unity's UI graphics (Graphic, MaskableGraphic, Image, Text) and ICanvasRaycastFilter: what they show is kept, nothing drawn.
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public partial interface ICanvasRaycastFilter
    {
        bool IsRaycastLocationValid(Vector2 sp, Camera eventCamera);
    }
}

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public abstract partial class Graphic : UIBehaviour
    {
        [SerializeField] Material m_Material;
        [System.NonSerialized] Material m_Default;

        public virtual Color color { get; set; } = Color.white;
        public bool raycastTarget { get; set; } = true;

        /// <summary>The material set on the graphic, else the default UI material.</summary>
        public virtual Material material
        {
            get { return m_Material ?? m_Default ?? (m_Default = new Material(Shader.Find("UI/Default")) { name = "Default UI Material" }); }
            set { m_Material = value; }
        }
    }

    public abstract partial class MaskableGraphic : Graphic
    {
    }

    public partial class Image : MaskableGraphic
    {
        float m_FillAmount = 1f;

        public Sprite sprite { get; set; }
        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public partial class Text : MaskableGraphic
    {
        public string text { get; set; } = string.Empty;
        public Font font { get; set; }
        public int fontSize { get; set; } = 14;
        public TextAnchor alignment { get; set; }
    }
}
