namespace Dralavia.Xml
{
    /// <summary>
    /// Kinds of node held by the framework's XML tree: elements and their attributes. Text, comments
    /// and declarations are not kept as nodes (an element's text is its InnerText).
    /// </summary>
    public enum XmlNodeType
    {
        Element,
        Attribute
    }
}
