using System.Collections.Generic;

namespace Dralavia.Xml
{
    /// <summary>
    /// Ordered child or attribute nodes, searchable by name.
    /// </summary>
    public class XmlNodeList : List<XmlNode>
    {
        public XmlNode this[string _Name]
        {
            get { return GetNamedItem(_Name); }
        }

        /// <summary>
        /// First node of that name, or null.
        /// </summary>
        public XmlNode GetNamedItem(string _Name)
        {
            foreach (XmlNode node in this)
            {
                if (node.Name == _Name)
                {
                    return node;
                }
            }
            return null;
        }
    }
}
