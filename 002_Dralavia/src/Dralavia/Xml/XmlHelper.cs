using System.Globalization;

namespace Dralavia.Xml
{
    /// <summary>
    /// Short forms for reading and writing node attributes.
    /// </summary>
    public class XmlHelper
    {
        /// <summary>
        /// Reads an XML file from disk.
        /// </summary>
        public static XmlDocument LoadXml(string _Path)
        {
            XmlDocument document = new XmlDocument();
            document.Load(_Path, false, false);
            return document;
        }

        /// <summary>
        /// Sets the attribute, replacing an existing one of that name.
        /// </summary>
        public static void AddAttribute(XmlNode _Node, string _Name, string _Value)
        {
            XmlNode attribute = _Node.Attributes.GetNamedItem(_Name);
            if (attribute == null)
            {
                attribute = new XmlNode(_Name, XmlNodeType.Attribute);
                _Node.Attributes.Add(attribute);
            }
            attribute.InnerText = _Value;
        }

        // The Parse forms return false and give the type's default when the attribute is missing
        // or malformed.
        public static bool ParseString(XmlNode _Node, string _Name, out string _Value)
        {
            XmlNode attribute = _Node.Attributes.GetNamedItem(_Name);
            _Value = (attribute != null) ? attribute.InnerText : null;
            return attribute != null;
        }

        public static bool ParseBool(XmlNode _Node, string _Name, out bool _Value)
        {
            string text;
            _Value = false;
            return ParseString(_Node, _Name, out text) && bool.TryParse(text, out _Value);
        }

        public static bool ParseFloat(XmlNode _Node, string _Name, out float _Value)
        {
            string text;
            _Value = 0.0f;
            return ParseString(_Node, _Name, out text) && float.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out _Value);
        }
    }
}
