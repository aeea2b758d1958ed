using System;
using System.Collections.Generic;
using System.Reflection;

namespace Dralavia.VSL
{
    /// <summary>
    /// A node of the VSL system.
    ///
    /// Contacts come from the NodeInput/OutputContact attributes of the class and the
    /// NodeInput/OutputContactField attributes of its fields. A node that is no trigger node gets
    /// an exec input "In"; a node whose VSLNode attribute has CreateOutputExecutionNode (the
    /// default) gets an exec output "Out", executed after each update.
    ///
    /// An update pulls the inputs, runs Update, and passes the outputs on along their links:
    /// linked nodes that are no trigger nodes update in turn (recursively, without executions),
    /// each node once per pass.
    /// </summary>
    public class CVSLNode : CNode
    {
        public const string ExecInputName = "In";
        public const string ExecOutputName = "Out";

        /// <summary>
        /// Set while updates pass recursively from node to node; executions are suppressed then.
        /// </summary>
        public static bool DoRecursiveUpdate = false;

        /// <summary>
        /// Nodes updated in the current pass; the container clears it before each pass.
        /// </summary>
        public static List<CVSLNode> UpdatedList = new List<CVSLNode>();

        private bool m_IsTriggerNode;

        /// <summary>
        /// Gets or sets the container of this node.
        /// </summary>
        public CVSLNodeContainer ParentContainer { get; set; }

        /// <summary>
        /// Gets a value indicating whether this node has savegame serialization.
        /// </summary>
        public virtual bool HasSavegameSerialization
        {
            get { return false; }
        }

        /// <summary>
        /// Creates the contacts of the node.
        /// </summary>
        public override void Initialize(int id, string name)
        {
            base.Initialize(id, name);

            VSLNodeAttribute nodeAttribute = (VSLNodeAttribute)Attribute.GetCustomAttribute(GetType(), typeof(VSLNodeAttribute));
            m_IsTriggerNode = nodeAttribute != null && nodeAttribute.IsTriggerNode;

            // Walks the class chain itself: the contact attributes of a base class count too.
            for (Type type = GetType(); type != typeof(CVSLNode); type = type.BaseType)
            {
                foreach (NodeContactAttribute contactAttribute in type.GetCustomAttributes(typeof(NodeContactAttribute), false))
                {
                    AddContact(contactAttribute.Type, contactAttribute.ContactName, contactAttribute.NodeType);
                }

                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    foreach (NodeContactFieldAttribute fieldAttribute in field.GetCustomAttributes(typeof(NodeContactFieldAttribute), true))
                    {
                        fieldAttribute.FieldInfo = field;
                        field.SetValue(this, AddContact(field.FieldType, fieldAttribute.ContactName, fieldAttribute.NodeType));
                    }
                }
            }

            if (!m_IsTriggerNode)
                AddContact(typeof(CExecContact), ExecInputName, CNodeContact.ContactTypeEnum.Input);
            if (nodeAttribute == null || nodeAttribute.CreateOutputExecutionNode)
                AddContact(typeof(CExecContact), ExecOutputName, CNodeContact.ContactTypeEnum.Output);
        }

        private CNodeContact AddContact(Type contactType, string contactName, CNodeContact.ContactTypeEnum direction)
        {
            CNodeContact contact = (CNodeContact)Activator.CreateInstance(contactType);
            contact.Name = contactName;
            contact.Initialize(this, direction);
            AddContact(contact);
            return contact;
        }

        /// <summary>
        /// The node's own work, run by OnUpdate after its inputs were pulled.
        /// </summary>
        public virtual void Update()
        {
        }

        /// <summary>
        /// Runs this node now and passes its outputs on (see the class summary).
        /// </summary>
        public void OnUpdate()
        {
            UpdatedList.Add(this);

            foreach (CNodeContact input in m_Inputs)
            {
                ((CTypedNodeContact)input).Update();
            }

            Update();

            bool wasRecursive = DoRecursiveUpdate;
            DoRecursiveUpdate = true;
            foreach (CNodeContact output in m_Outputs)
            {
                if (output is CExecContact)
                    continue;

                foreach (CNodeLink link in output.Connections)
                {
                    ((CTypedNodeContact)link.EndContact).Update();

                    CVSLNode linkedNode = link.EndContact.Parent as CVSLNode;
                    if (linkedNode != null && !linkedNode.m_IsTriggerNode && !UpdatedList.Contains(linkedNode))
                        linkedNode.OnUpdate();
                }
            }
            DoRecursiveUpdate = wasRecursive;

            CExecContact execOutput = GetOutput(ExecOutputName) as CExecContact;
            if (execOutput != null)
                execOutput.Execute();
        }

        /// <summary>
        /// Called on every node when the script starts.
        /// </summary>
        public virtual void OnVSLStarted(bool isNew)
        {
        }

        /// <summary>
        /// Called on every node when the script has finished.
        /// </summary>
        public virtual void OnFinished()
        {
        }

        /// <summary>
        /// Writes the node's state to the savegame.
        /// </summary>
        public virtual void SerializeToSavegame(IVSLSerializable serialized)
        {
        }

        /// <summary>
        /// Reads the node's state from the savegame; runs after DeSerialize.
        /// </summary>
        public virtual void DeSerializeFromSaveGame(IVSLSerializable serialized)
        {
        }
    }
}
