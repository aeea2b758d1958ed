/*
 * Holds one node of the tree: the constructor fixes its name and kind, its text starts empty and
 * can be set later, and XmlElement and XmlHelper fill its two lists in place.
 */
namespace Dralavia.Xml
{
    /// <summary>
    /// A node of the framework's XML tree. For an attribute, InnerText is its value.
    /// </summary>
    public class XmlNode
    {
        private string m_Name;
        private XmlNodeType m_NodeType;
        /// <summary>
        /// Both lists are created here and never reassigned, so ChildNodes and Attributes always
        /// return these same list objects.
        /// </summary>
        private XmlNodeList m_ChildNodes = new XmlNodeList();
        private XmlNodeList m_Attributes = new XmlNodeList();

        public XmlNode(string _Name, XmlNodeType _NodeType)
        {
            m_Name = _Name;
            m_NodeType = _NodeType;
            InnerText = string.Empty;
        }

        public string Name
        {
            get { return m_Name; }
        }

        public XmlNodeType NodeType
        {
            get { return m_NodeType; }
        }

        public string InnerText { get; set; }

        public XmlNodeList ChildNodes
        {
            get { return m_ChildNodes; }
        }

        public XmlNodeList Attributes
        {
            get { return m_Attributes; }
        }
    }
}
