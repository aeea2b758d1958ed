using System;
using System.Collections.Generic;

using Dralavia.Xml;

namespace Dralavia.VSL
{
    /// <summary>
    /// The function input node.
    /// This node will forward all incoming links to a the ParentContainer's FunctionNode output links.
    /// </summary>
    [VSLNode("Function Input", "Functions/", IsTriggerNode = true, CreateOutputExecutionNode = false)]
    public class CFunctionInputNode : CVSLNode
    {
    }

    /// <summary>
    /// The function node calling a function.
    /// </summary>
    public abstract class CFunctionNode : CVSLNode
    {
        private CVSLNodeContainer m_Container;

        public abstract CVSLNodeContainer GetNodeContainer();

        public CVSLNodeContainer Container { get { return m_Container; } }

        private CFunctionInputNode m_FunctionInput;
        private CFunctionOutputNode m_FunctionOutput;

        private string m_FunctionName;

        public string FunctionName
        {
            get { return m_FunctionName; }
            set { m_FunctionName = value; }
        }

        public override void OnNodeRefreshed()
        {
            base.OnNodeRefreshed();
            UpdateFunctionNode();
        }

        /// <summary>
        /// Forwards requested updates to our parent.
        /// </summary>
        /// <param name="node">Node.</param>
        void OnFunctionRequestedUpdate(CVSLNode node)
        {
            // Changes to the function's own input and output nodes are ignored, because the
            // function node drives those itself.
            if ((node != m_FunctionInput) && (node != m_FunctionOutput))
                ParentContainer.NotifyNodeNeedsUpdate(this);
        }

        public abstract UnityEngine.TextAsset GetFunctionAssetByName(string name);

        /// <summary>
        /// Updates the function node.
        /// This call is performed when the function name has changed, updating the function input and output
        /// nodes.
        /// </summary>
        public void UpdateFunctionNode()
        {
            // Clear linked contacts
            LinkedInputContacts.Clear();
            LinkedOutputContacts.Clear();

            // Get node container
            m_Container = GetNodeContainer();

            // Subscribe to updates for when nodes in the container request to be updated
            // Let the parent know about this
            m_Container.OnNodeRequestedUpdate -= new Action<CVSLNode>(OnFunctionRequestedUpdate);
            m_Container.OnNodeRequestedUpdate += new Action<CVSLNode>(OnFunctionRequestedUpdate);

            bool assetByNameCalled = false;

            // Load function, either by function name or by Asset 
            if (!String.IsNullOrEmpty(m_FunctionName))
            {
                // Asset retrieved by name
                var textAsset = GetFunctionAssetByName(m_FunctionName);
                if (textAsset != null)
                {
                    m_Container.ParseXML(textAsset);
                    assetByNameCalled = true;
                }
                else
                {
                    // For Editor
                    m_Container.ParseXML("/Data/Resources/" + CVSLFunctionManager.FunctionPrefix + m_FunctionName + ".xml");
                    assetByNameCalled = true;
                }
            }

            if (!assetByNameCalled)
            {
                CDralaviaDebug.LogWarning(string.Format("No function '{0}' found", m_FunctionName));
                return;
            }

            m_FunctionInput = m_Container.GetNode<CFunctionInputNode>();
            m_FunctionOutput = m_Container.GetNode<CFunctionOutputNode>();

            List<CNodeContact> cleanupList = new List<CNodeContact>();

            // Remove contacts that are not shared by the function instance root node
            foreach(CNodeContact contact in InputContacts)
            {
                if (m_FunctionInput.GetOutput(contact.Name) == null)
                    cleanupList.Add(contact);
            }

            foreach (CNodeContact cc in cleanupList)
                RemoveContact(cc);

            cleanupList.Clear();

            // Same for outputs
            foreach(CNodeContact contact in OutputContacts)
            {
                if (m_FunctionOutput.GetInput(contact.Name) == null)
                    cleanupList.Add(contact);
            }

            foreach (CNodeContact cc in cleanupList)
                RemoveContact(cc);

            cleanupList.Clear();

            // Add input contacts to this node, so they can receive inputs
            // after the function was executed we'll forward these to the
            // function instance's input node contacts
            foreach (CNodeContact contact in m_FunctionInput.OutputContacts)
            {
                CTypedNodeContact outputContact = contact as CTypedNodeContact;

                CTypedNodeContact inputContact = null;

                // Search contact
                inputContact = GetInput(contact.Name) as CTypedNodeContact;
                if (inputContact == null)
                {
                    // Contact not found, create new
                    inputContact = (CTypedNodeContact)Activator.CreateInstance(outputContact.GetType());
                    inputContact.Name = outputContact.Name;
                    inputContact.Initialize(this, CNodeContact.ContactTypeEnum.Input);

                    AddContact(inputContact);
                }

                // We need special patching for an exec contact types,
                // since these provide immediate feedback when being executed
                if (inputContact is CExecContact)
                {
                    var exec = inputContact as CExecContact;
                    
                    // A new lambda is created each call, so the handler previously stored for
                    // this contact is removed before the new one is added.
                    Action l = () =>
                    {
                        ExecutedInputLinks.Add(exec);
                        OnUpdate();
                    };

                    Action previous;
                    if (m_InputExecHandlers.TryGetValue(exec, out previous))
                        exec.OnExec -= previous;
                    m_InputExecHandlers[exec] = l;

                    exec.OnExec -= l;
                    exec.OnExec += l;
                }

                // Remember connection
                LinkedInputContacts.Add(new KeyValuePair<CTypedNodeContact,CTypedNodeContact>(inputContact, outputContact));
            }

            // Add output contacts to this node, so they can forward the
            // function instance's output node contacts
            foreach (CNodeContact contact in m_FunctionOutput.InputContacts)
            {
                CTypedNodeContact outputContact = contact as CTypedNodeContact;

                CTypedNodeContact inputContact = null;

                // Search contact
                inputContact = GetOutput(contact.Name) as CTypedNodeContact;
                if (inputContact == null)
                {
                    // Contact not found, create new
                    inputContact = (CTypedNodeContact)Activator.CreateInstance(outputContact.GetType());
                    inputContact.Name = outputContact.Name;
                    inputContact.Initialize(this, CNodeContact.ContactTypeEnum.Output);

                    AddContact(inputContact);
                }

                // We need special patching for an exec contact types,
                // since these provide immediate feedback when being executed
                if (outputContact is CExecContact)
                {
                    var exec = outputContact as CExecContact;
                    
                    Action l = () =>
                    {
                        ExecutedOutputLinks.Add(exec);
                    };

                    exec.OnExec -= l;
                    exec.OnExec += l;
                }

                // Remember connection
                LinkedOutputContacts.Add(new KeyValuePair<CTypedNodeContact,CTypedNodeContact>(inputContact, outputContact));
            }
        }

        public override void DeSerialize(XmlNode myNode)
        {
            base.DeSerialize(myNode);
            XmlHelper.ParseString(myNode, "functionName", out m_FunctionName);
        }

        public override void Initialize(int id, string name)
        {
            base.Initialize(id, name);

            // Contacts must be rebuilt after initialization; DeSerialize sets the name, and
            // OnNodeRefreshed rebuilds again.
            UpdateFunctionNode();
        }

        private List<KeyValuePair<CTypedNodeContact, CTypedNodeContact>> LinkedInputContacts = new List<KeyValuePair<CTypedNodeContact, CTypedNodeContact>>();
        private List<KeyValuePair<CTypedNodeContact, CTypedNodeContact>> LinkedOutputContacts = new List<KeyValuePair<CTypedNodeContact, CTypedNodeContact>>();
        private List<CTypedNodeContact> ExecutedOutputLinks = new List<CTypedNodeContact>();
        private List<CTypedNodeContact> ExecutedInputLinks = new List<CTypedNodeContact>();
        private Dictionary<CExecContact, Action> m_InputExecHandlers = new Dictionary<CExecContact, Action>();

        /// <summary>
        /// Updates this instance.
        /// </summary>
        public override void Update()
        {
            base.Update();
                        
            // Send input to function container
            foreach (var contact in LinkedInputContacts)
            {
                // Inputs are pushed into the inner container before any exec input fires, so inner
                // nodes see current values.
                contact.Value.SetValueAsObject(contact.Key.GetValueAsObject());
            }

            // Execute exec inputs
            foreach (CTypedNodeContact contact in ExecutedInputLinks)
            {
                foreach (var contacts in LinkedInputContacts)
                {
                    if (contacts.Key == contact)
                    {
                        var exec = contacts.Value as CExecContact;
                        if (exec != null)
                            exec.Execute();
                    }
                }
            }

            // Cleared after use so that each exec input fires once per update.
            ExecutedInputLinks.Clear();

            // Get output from function container
            m_Container.Update();            

            // Send output to us
            foreach (var contact in LinkedOutputContacts)
            {
                contact.Key.SetValueAsObject(contact.Value.GetValueAsObject());
            }

            // Execute exec outputs
            foreach (CTypedNodeContact contact in ExecutedOutputLinks)
            {
                foreach (var contacts in LinkedOutputContacts)
                {
                    if (contacts.Value == contact)
                    {
                        var exec = contacts.Key as CExecContact;
                        if (exec != null)
                            exec.Execute();
                    }
                }
            }

            ExecutedOutputLinks.Clear();
        }

        public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
        {
            base.Serialize(myNode, serializedContacts, useReflection);
            XmlHelper.AddAttribute(myNode, "functionName", m_FunctionName);
        }
    }

    /// <summary>
    /// The function output node.
    /// This node will forward all incoming links to a the ParentContainer's FunctionNode output links.
    /// </summary>
    [VSLNode("Function Output", "Functions/", CreateOutputExecutionNode = false, IsTriggerNode = true)]
    public class CFunctionOutputNode : CVSLNode
    {
    }
}
