using System;

/// <summary>
/// Names a node class for the node factory: CNodeContainer.CreateNodeFromXML creates a node by
/// the name written in the graph XML.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
public class NodeFactoryAttribute : Attribute
{
    private string m_Name;

    /// <summary>
    /// The factory name of the node.
    /// </summary>
    public string Name
    {
        get { return m_Name; }
    }

    public NodeFactoryAttribute(string name)
    {
        m_Name = name;
    }
}
