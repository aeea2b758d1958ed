using System;
using System.Collections.Generic;

using Dralavia.Xml;

namespace Dralavia.VSL
{
    /// <summary>
    /// Base class of get-set nodes: the exec inputs Get, Set and Add act on the variable node
    /// whose id is in the "variable" attribute, and the node updates afterwards.
    /// </summary>
    [NodeInputContact("Get", typeof(CExecContact))]
    [NodeInputContact("Set", typeof(CExecContact))]
    [NodeInputContact("Add", typeof(CExecContact))]
    public abstract class CGetSetVariableNode : CVSLNode
    {
        private string m_VariableID;

        /// <summary>
        /// Gets the variable node this node reads and writes.
        /// </summary>
        public CVariableNode Variable
        {
            get { return ParentContainer.GetNodeByFullQualifiedID(m_VariableID) as CVariableNode; }
        }

        /// <summary>
        /// Gets the type of the variable.
        /// </summary>
        public abstract Type VariableType { get; }

        public override void Initialize(int id, string name)
        {
            base.Initialize(id, name);

            (GetInput("Get") as CExecContact).OnExec += new Action(OnGet);
            (GetInput("Set") as CExecContact).OnExec += new Action(OnSet);
            (GetInput("Add") as CExecContact).OnExec += new Action(OnAdd);
        }

        public override void DeSerialize(XmlNode myNode)
        {
            base.DeSerialize(myNode);
            XmlHelper.ParseString(myNode, "variable", out m_VariableID);
        }

        public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
        {
            base.Serialize(myNode, serializedContacts, useReflection);
            XmlHelper.AddAttribute(myNode, "variable", m_VariableID);
        }

        protected virtual void OnGet()
        {
        }

        protected virtual void OnSet()
        {
        }

        protected virtual void OnAdd()
        {
        }
    }
}
