namespace Dralavia.Xml
{
    /// <summary>
    /// An element with its attributes and child elements.
    /// </summary>
    public class XmlElement : XmlNode
    {
        public XmlElement(string _Name)
            : base(_Name, XmlNodeType.Element)
        {
        }

        /// <summary>
        /// Built from a parsed System.Xml element: attributes and child elements are copied, the
        /// element's text becomes InnerText.
        /// </summary>
        internal XmlElement(System.Xml.XmlElement _Source)
            : base(_Source.Name, XmlNodeType.Element)
        {
            InnerText = _Source.InnerText;
            foreach (System.Xml.XmlAttribute attribute in _Source.Attributes)
            {
                XmlNode node = new XmlNode(attribute.Name, XmlNodeType.Attribute);
                node.InnerText = attribute.Value;
                Attributes.Add(node);
            }
            foreach (System.Xml.XmlNode child in _Source.ChildNodes)
            {
                if (child is System.Xml.XmlElement)
                {
                    ChildNodes.Add(new XmlElement((System.Xml.XmlElement)child));
                }
            }
        }

        /// <summary>
        /// The attribute's value, or an empty string when there is none.
        /// </summary>
        public string GetAttribute(string _Name)
        {
            XmlNode attribute = Attributes.GetNamedItem(_Name);
            return (attribute != null) ? attribute.InnerText : string.Empty;
        }
    }
}
