using System;
using System.Collections.Generic;

using System.Reflection;

namespace Dralavia.VSL
{
    /// <summary>
    /// A contact of a node: an input or an output, joined to other nodes' contacts by links.
    /// </summary>
    public class CNodeContact
    {
        /// <summary>
        /// Direction of a contact.
        /// </summary>
        public enum ContactTypeEnum
        {
            Input,
            Output
        }

        /// <summary>
        /// Gets or sets the name of the contact, unique per direction on its node.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Gets whether this contact is an input or an output.
        /// </summary>
        public ContactTypeEnum ContactType { get; private set; }

        /// <summary>
        /// Gets the node owning this contact.
        /// </summary>
        public CNode Parent { get; private set; }

        private List<CNodeLink> m_Connections = new List<CNodeLink>();

        /// <summary>
        /// Gets the links of this contact.
        /// </summary>
        public List<CNodeLink> Connections
        {
            get { return m_Connections; }
        }

        /// <summary>
        /// Gets a value indicating whether an input keeps more than one link; a new link to an
        /// input that does not replaces its old one. Outputs always fan out.
        /// </summary>
        public virtual bool AllowsMultipleLinks
        {
            get { return false; }
        }

        /// <summary>
        /// Attaches the contact to its node.
        /// </summary>
        public void Initialize(CNode parent, ContactTypeEnum contactType)
        {
            Parent = parent;
            ContactType = contactType;
        }
    }

    /// <summary>
    /// The node contact attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Field, AllowMultiple = true, Inherited = true)]
    public class NodeContactAttribute : Attribute
    {
        /// <summary>
        /// Gets or sets the field info.
        /// </summary>
        /// <value>The field info.</value>
        public FieldInfo FieldInfo
        {
            // Set during contact discovery when the attribute sits on a field; it stays null for
            // attributes placed on a class.
            get { return m_FieldInfo; }
            set { m_FieldInfo = value; }
        }

        private FieldInfo m_FieldInfo;

        /// <summary>
        /// Gets or sets the type of the contact.
        /// </summary>
        /// <value>The type of the contact.</value>
        public CNodeContact.ContactTypeEnum NodeType
        {
            get { return m_ContactType; }
            set { m_ContactType = value; }
        }

        /// <summary>
        /// Input or Output, which the subclasses fix through their constructors.
        /// </summary>
        private CNodeContact.ContactTypeEnum m_ContactType;

        /// <summary>
        /// Gets or sets the name of the contact.
        /// </summary>
        /// <value>The name of the contact.</value>
        public string ContactName
        {
            get { return m_ContactName; }
            set { m_ContactName = value; }
        }

        private string m_ContactName;

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        /// <value>The type.</value>
        public Type Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        /// <summary>
        /// Contact class to instantiate for class-level attributes; field attributes pass null
        /// here.
        /// </summary>
        private Type m_Type;

        /// <summary>
        /// Initializes a new instance of the <see cref="Dralavia.VSL.NodeContactAttribute"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="contactType">Contact type.</param>
        /// <param name="type">Type.</param>
        public NodeContactAttribute(string name, CNodeContact.ContactTypeEnum contactType, Type type)
        {
            // AllowMultiple is true so that one node class can declare several contacts by
            // stacking this attribute.
            m_ContactName = name;
            m_ContactType = contactType;
            m_Type = type;
        }
    }

    /// <summary>
    /// The node contact attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
    public class NodeContactFieldAttribute : NodeContactAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Dralavia.VSL.NodeContactFieldAttribute"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="contactType">Contact type.</param>
        public NodeContactFieldAttribute(string name, CNodeContact.ContactTypeEnum contactType)
            : base(name, contactType, null)
        {
        }
    }

    /// <summary>
    /// The node input contact field attribute.
    /// </summary>
    public class NodeInputContactFieldAttribute : NodeContactFieldAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Dralavia.VSL.NodeInputContactFieldAttribute"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        public NodeInputContactFieldAttribute(string name)
            : base(name, CNodeContact.ContactTypeEnum.Input)
        {
        }
    }

    /// <summary>
    /// The node output contact field attribute.
    /// </summary>
    public class NodeOutputContactFieldAttribute : NodeContactFieldAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Dralavia.VSL.NodeOutputContactFieldAttribute"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        public NodeOutputContactFieldAttribute(string name)
            : base(name, CNodeContact.ContactTypeEnum.Output)
        {
        }
    }

    /// <summary>
    /// The node input contact attribute.
    /// </summary>
    public class NodeInputContactAttribute : NodeContactAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Dralavia.VSL.NodeInputContactAttribute"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="type">Contact type.</param>
        public NodeInputContactAttribute(string name, Type type)
            : base(name, CNodeContact.ContactTypeEnum.Input, type)
        {
        }
    }

    /// <summary>
    /// The node output contact attribute.
    /// </summary>
    public class NodeOutputContactAttribute : NodeContactAttribute
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="Dralavia.VSL.NodeOutputContactAttribute"/> class.
        /// </summary>
        /// <param name="name">Name.</param>
        /// <param name="type">Contact type.</param>
        public NodeOutputContactAttribute(string name, Type type)
            : base(name, CNodeContact.ContactTypeEnum.Output, type)
        {
        }
    }

    /// <summary>
    /// Int node contact.
    /// </summary>
    [ContactFactoryAttribute("Int Contact")]
    public class CIntContact : CGenericNodeContactValue<int>
    {
    }

    /// <summary>
    /// Float node contact.
    /// </summary>
    [ContactFactoryAttribute("Float Contact")]
    public class CFloatContact : CGenericNodeContactValue<float>
    {
    }

    /// <summary>
    /// Vector3 node contact.
    /// </summary>
    [ContactFactoryAttribute("Vector3 Contact")]
    public class CVector3Contact : CGenericNodeContactValue<UnityEngine.Vector3>
    {
    }

    /// <summary>
    /// Vector2 node contact.
    /// </summary>
    [ContactFactoryAttribute("Vector2 Contact")]
    public class CVector2Contact : CGenericNodeContactValue<UnityEngine.Vector2>
    {
    }

    /// <summary>
    /// Bool node contact.
    /// </summary>
    [ContactFactoryAttribute("Bool Contact")]
    public class CBoolContact : CGenericNodeContactValue<bool>
    {
    }

    /// <summary>
    /// String node contact.
    /// </summary>
    [ContactFactoryAttribute("String Contact")]
    public class CStringContact : CGenericNodeContactValue<string>
    {
    }
}
