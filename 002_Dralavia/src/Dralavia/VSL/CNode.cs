using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;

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
    /// Writes identifier, factory name and name into the node's XML element, and a contact element
    /// per contact (with the value of an input), as CNodeContainer.CreateNodeFromXML reads them.
    /// </summary>
    public virtual void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
    {
        NodeFactoryAttribute factory = (NodeFactoryAttribute)Attribute.GetCustomAttribute(GetType(), typeof(NodeFactoryAttribute));
        XmlHelper.AddAttribute(myNode, "id", m_ID.ToString());
        XmlHelper.AddAttribute(myNode, "type", factory != null ? factory.Name : GetType().FullName);
        XmlHelper.AddAttribute(myNode, "name", m_Name);

        foreach (CNodeContact contact in m_Inputs.Concat(m_Outputs))
        {
            XmlElement contactElement = new XmlElement("contact");
            ContactFactoryAttribute contactFactory = (ContactFactoryAttribute)Attribute.GetCustomAttribute(contact.GetType(), typeof(ContactFactoryAttribute));
            XmlHelper.AddAttribute(contactElement, "name", contact.Name);
            XmlHelper.AddAttribute(contactElement, "direction", contact.ContactType.ToString());
            XmlHelper.AddAttribute(contactElement, "type", contactFactory != null ? contactFactory.Name : contact.GetType().FullName);

            // Only values the reader can convert back from text (numbers, bools, strings, enums).
            object value = ((CTypedNodeContact)contact).GetValueAsObject();
            if (contact.ContactType == CNodeContact.ContactTypeEnum.Input && value is IConvertible)
                XmlHelper.AddAttribute(contactElement, "value", Convert.ToString(value, CultureInfo.InvariantCulture));

            myNode.ChildNodes.Add(contactElement);
            serializedContacts[contact] = contactElement;
        }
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
