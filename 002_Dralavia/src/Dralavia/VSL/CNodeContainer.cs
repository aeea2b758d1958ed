using System;
using System.Collections.Generic;

using Dralavia.VSL;
using Dralavia.Xml;

/// <summary>
/// A node graph: its nodes and the links between their contacts, read from XML.
///
/// Node element: &lt;node id="3" type="Log" name="..."&gt; with the factory name as type, and
/// optional contact elements: &lt;contact name="String" value="hello"/&gt; sets an input's value,
/// &lt;contact name="Count" direction="Output" type="Int Contact"/&gt; adds a contact the node
/// class does not declare (function input and output nodes).
/// Link element: &lt;link startNode="1" startContact="Started" endNode="3" endContact="In"/&gt;.
/// </summary>
public class CNodeContainer
{
    protected List<CNode> m_Nodes = new List<CNode>();

    /// <summary>
    /// Node and contact classes by their factory names; filled on first use.
    /// </summary>
    private static Dictionary<string, Type> s_FactoryTypes = null;

    /// <summary>
    /// Gets a value indicating whether reflection is needed for serialization.
    /// </summary>
    public virtual bool UseReflection
    {
        get { return true; }
    }

    public virtual void AddNode(CNode node)
    {
        m_Nodes.Add(node);
    }

    /// <summary>
    /// Joins the link to both its contacts. An input that does not allow multiple links drops
    /// its previous link.
    /// </summary>
    public void AddLink(CNodeLink link)
    {
        if (!link.EndContact.AllowsMultipleLinks && link.EndContact.Connections.Count > 0)
        {
            CNodeLink previous = link.EndContact.Connections[0];
            previous.StartContact.Connections.Remove(previous);
            link.EndContact.Connections.Clear();
        }
        link.StartContact.Connections.Add(link);
        link.EndContact.Connections.Add(link);
    }

    public CNode GetNode(int id)
    {
        return m_Nodes.Find(n => n.ID == id);
    }

    /// <summary>
    /// Gets the first node of type T, or null.
    /// </summary>
    public T GetNode<T>() where T : CNode
    {
        foreach (CNode node in m_Nodes)
        {
            if (node is T)
                return (T)node;
        }
        return null;
    }

    /// <summary>
    /// Creates the node named by the type attribute, then Initialize, contacts, DeSerialize and
    /// OnNodeRefreshed in this order. The node is not yet in the container.
    /// </summary>
    public CNode CreateNodeFromXML(XmlElement element)
    {
        CNode node = (CNode)Activator.CreateInstance(GetFactoryType(element.GetAttribute("type")));
        node.Initialize(int.Parse(element.GetAttribute("id")), element.GetAttribute("name"));

        foreach (XmlNode child in element.ChildNodes)
        {
            XmlElement contactElement = child as XmlElement;
            if (contactElement == null || contactElement.Name != "contact")
                continue;

            string contactName = contactElement.GetAttribute("name");
            CNodeContact.ContactTypeEnum contactType = contactElement.GetAttribute("direction") == "Output"
                ? CNodeContact.ContactTypeEnum.Output : CNodeContact.ContactTypeEnum.Input;
            CNodeContact contact = contactType == CNodeContact.ContactTypeEnum.Input ? node.GetInput(contactName) : node.GetOutput(contactName);
            if (contact == null)
            {
                contact = (CNodeContact)Activator.CreateInstance(GetFactoryType(contactElement.GetAttribute("type")));
                contact.Name = contactName;
                contact.Initialize(node, contactType);
                node.AddContact(contact);
            }

            string value = contactElement.GetAttribute("value");
            if (!string.IsNullOrEmpty(value))
                ((CTypedNodeContact)contact).SetValueAsObject(value);
        }

        node.DeSerialize(element);
        node.OnNodeRefreshed();
        return node;
    }

    /// <summary>
    /// Creates a link from an output of the start node to an input of the end node.
    /// </summary>
    public CNodeLink CreateNodeLinkFromXML(XmlElement element)
    {
        CNodeLink link = new CNodeLink();
        link.StartContact = GetNode(int.Parse(element.GetAttribute("startNode"))).GetOutput(element.GetAttribute("startContact"));
        link.EndContact = GetNode(int.Parse(element.GetAttribute("endNode"))).GetInput(element.GetAttribute("endContact"));
        return link;
    }

    /// <summary>
    /// The class carrying the NodeFactory or ContactFactory name, else the class of that full
    /// name (for node classes without a factory name).
    /// </summary>
    private static Type GetFactoryType(string name)
    {
        if (s_FactoryTypes == null)
        {
            s_FactoryTypes = new Dictionary<string, Type>();
            foreach (Type type in typeof(CNodeContainer).Assembly.GetTypes())
            {
                NodeFactoryAttribute node = (NodeFactoryAttribute)Attribute.GetCustomAttribute(type, typeof(NodeFactoryAttribute), false);
                if (node != null)
                    s_FactoryTypes[node.Name] = type;
                ContactFactoryAttribute contact = (ContactFactoryAttribute)Attribute.GetCustomAttribute(type, typeof(ContactFactoryAttribute), false);
                if (contact != null)
                    s_FactoryTypes[contact.Name] = type;
            }
        }

        Type factoryType;
        if (s_FactoryTypes.TryGetValue(name, out factoryType))
            return factoryType;
        return Type.GetType(name);
    }
}
