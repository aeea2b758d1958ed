using System;
using System.Collections.Generic;

using Dralavia.VSL;
using Dralavia.Xml;

/// <summary>
/// A node of a node graph: an identifier and its input and output contacts.
/// </summary>
public class CNode
{
    private int m_ID;
    private string m_Name;

    protected List<CNodeContact> m_Inputs = new List<CNodeContact>();
    protected List<CNodeContact> m_Outputs = new List<CNodeContact>();

    /// <summary>
    /// Gets the identifier of the node, unique in its container.
    /// </summary>
    public int ID
    {
        get { return m_ID; }
    }

    public List<CNodeContact> InputContacts
    {
        get { return m_Inputs; }
    }

    public List<CNodeContact> OutputContacts
    {
        get { return m_Outputs; }
    }

    /// <summary>
    /// Sets identifier and name; runs once, before DeSerialize.
    /// </summary>
    public virtual void Initialize(int id, string name)
    {
        m_ID = id;
        m_Name = name;
    }

    /// <summary>
    /// Reads the node's own settings from its XML element; runs after Initialize.
    /// </summary>
    public virtual void DeSerialize(XmlNode myNode)
    {
    }

    /// <summary>
    /// Writes identifier, factory name and name into the node's XML element.
    /// </summary>
    public virtual void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
    {
        NodeFactoryAttribute factory = (NodeFactoryAttribute)Attribute.GetCustomAttribute(GetType(), typeof(NodeFactoryAttribute));
        XmlHelper.AddAttribute(myNode, "id", m_ID.ToString());
        XmlHelper.AddAttribute(myNode, "type", factory != null ? factory.Name : GetType().FullName);
        XmlHelper.AddAttribute(myNode, "name", m_Name);
    }

    /// <summary>
    /// Called when the node has been read completely.
    /// </summary>
    public virtual void OnNodeRefreshed()
    {
    }

    public CNodeContact GetInput(string name)
    {
        return m_Inputs.Find(c => c.Name == name);
    }

    public CNodeContact GetOutput(string name)
    {
        return m_Outputs.Find(c => c.Name == name);
    }

    public void AddContact(CNodeContact contact)
    {
        if (contact.ContactType == CNodeContact.ContactTypeEnum.Input)
            m_Inputs.Add(contact);
        else
            m_Outputs.Add(contact);
    }

    /// <summary>
    /// Removes the contact and its links; the contacts at the other ends lose the links too.
    /// </summary>
    public void RemoveContact(CNodeContact contact)
    {
        m_Inputs.Remove(contact);
        m_Outputs.Remove(contact);
        foreach (CNodeLink link in contact.Connections)
        {
            CNodeContact other = link.StartContact == contact ? link.EndContact : link.StartContact;
            other.Connections.Remove(link);
        }
        contact.Connections.Clear();
    }
}
