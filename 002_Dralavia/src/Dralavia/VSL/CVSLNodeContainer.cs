using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

using UnityEngine;

using Dralavia.Xml;

namespace Dralavia.VSL
{
    /// <summary>
    /// CNode container class.
    /// This is the main class in the VSL system.
    /// </summary>
    public class CVSLNodeContainer : CNodeContainer
    {
        /// <summary>
        /// The namespace separator used when concatenating chidl and parent Node IDs, like "parentid:childid"
        /// </summary>
        public const string NamespaceSeparator = ":";

        private CVslBehaviour m_VslBehaviour = null;

        /// <summary>
        /// Gets or sets the vsl behaviour.
        /// </summary>
        /// <value>The vsl behaviour.</value>
        public CVslBehaviour VslBehaviour
        {
            get { return m_VslBehaviour; }
            set { m_VslBehaviour = value; }
        }

        /// <summary>
        /// Gets the namespace for this node container.
        /// 
        /// When using functions, each function instance has their own NodeContainer, this means that all child nodes
        /// have the same namespace (unlike a 0.2 version function).
        /// </summary>
        /// <returns>The namespace.</returns>
        public string GetNamespace()
        {
            // Builds the chain of enclosing function node IDs, outermost first; for example,
            // function 3 inside function 7 gives "7:3". A top-level container yields an empty
            // string.
            StringBuilder append = new StringBuilder();

            // Prepend ID's in reversed order
            CFunctionNode fNode = ParentFunction;

            // Each level is prepended, so walking upward still produces outermost-first order.
            while (fNode != null)
            {
                // Prepend a namespace separator
                if (append.Length > 0)
                    append.Insert(0, NamespaceSeparator);

                // Insert ID
                append.Insert(0, fNode.ID);

                // Climb the ladder
                fNode = fNode.ParentContainer.ParentFunction;
            }

            return append.ToString();
        }

        /// <summary>
        /// Gets the full qualified identifier for a node.
        /// </summary>
        /// <returns>The full qualifying ID.</returns>
        /// <param name="Id">Node Identifier.</param>
        public string GetFullQualifiedId(int Id)
        {
            // With a namespace "7:3" and Id 12 this gives "7:3:12"; at the top level it is just
            // "12".
            if (GetNamespace().Length > 0)
                return string.Format("{0}{1}{2}", GetNamespace(), NamespaceSeparator, Id);

            return Id.ToString();
        }

        /// <summary>
        /// Gets the node for the specified full qualified identifier.
        /// </summary>
        /// <returns>The node for full qualified identifier.</returns>
        /// <param name="fqID">Full qualified node identifier.</param>
        public CVSLNode GetNodeByFullQualifiedID(string fqID)
        {
            // First split certain items by the namespace separator
            string[] tokens = fqID.Split(new char[] { NamespaceSeparator[0] });

            // Handle simple case
            if (tokens.Length == 1)
            {
                int outInt = -1;
                // A single token must be an integer local ID; anything else gives null rather than
                // throwing.
                if (int.TryParse(tokens[0], out outInt))
                    return GetNode(outInt) as CVSLNode;

                return null;
            }

            int functionNodeId = -1;

            // Try parsing the first node id
            if (int.TryParse(tokens[0], out functionNodeId))
            {
                // The first token must name a function node in this container; the remaining
                // tokens are resolved recursively inside its container, so "7:3:12" descends
                // through 7, then 3.
                CFunctionNode f = GetNode(functionNodeId) as CFunctionNode;
                if (f != null)
                    return f.Container.GetNodeByFullQualifiedID(string.Join(NamespaceSeparator, tokens, 1, tokens.Length - 1));

                return null;
            }

            return null;
        }

        /// <summary>
        /// Gets or sets the XML text asset containing XML with this node container.
        /// This will always be not null if it is a function, and null otherwise.
        /// </summary>
        public TextAsset XML { get; set; }

        /// <summary>
        /// Gets or sets the XmlDocument with this node container.
        /// This will always be not null if it is a function, and null otherwise.
        /// </summary>
        public XmlDocument XmlDocument { get; set; }

        /// <summary>
        /// Gets or sets the parent function.
        /// </summary>
        public CFunctionNode ParentFunction;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is dirty.
        /// </summary>
        public bool Dirty { get; set; }

        /// <summary>
        /// Sets this instance to be dirty.
        /// </summary>
        public void SetDirty()
        {
            Dirty = true;
        }

        /// <summary>
        /// Delegate that gets called when a node requests to be updated.
        /// </summary>
        public CDralaviaGenericDelegate<Action<CVSLNode>> OnNodeRequestedUpdate;

        /// <summary>
        /// Delegate that gets called when a this node container is updated.
        /// </summary>
        public CDralaviaGenericDelegate<Action> OnUpdated;

        /// <summary>
        /// Gets a list of the nodes to be updated.
        /// Nodes are added to this list when <see cref="CVSLNode.OnUpdate()"/> is called on a certain node.
        /// </summary>
        public Queue<CVSLNode> NodesToBeUpdated { get { return m_UpdateQueue; } }

        /// <summary>
        /// Gets list of nodes queued for update.
        /// Nodes are added to this list when a node or container requests update of a certain node.
        /// </summary>
        public Queue<CVSLNode> UpdateQueue { get { return m_UpdateQueue; } }

        /// <summary>
        /// Gets a value indicating whether this instance use reflection for serialization purposes.
        /// </summary>
        [Obsolete("Reflection is now longer used in the VSL system, this will always return false.")]
        public override bool UseReflection { get { return false; } }

        /// <summary>
        /// Nodes queued for update.
        /// </summary>
        private Queue<CVSLNode> m_UpdateQueue = new Queue<CVSLNode>();

        /// <summary>
        /// Nodes receiving periodic update (these are non reactive components).
        /// </summary>
        private List<CVSLNode> m_UpdatePeriodically = new List<CVSLNode>();

        /// <summary>
        /// The date time that marks the last time a node was updated periodically.
        /// </summary>
        private DateTime m_UpdatePeriodicallyLastChecked = DateTime.MinValue;

        /// <summary>
        /// Registers a node for updating it periodically (this is required for nodes that are not within the update chain, i.e. non reactive components).
        /// </summary>
        /// <param name="_node">_node.</param>
        public void RegisterForPeriodicUpdate(CVSLNode _node)
        {
            // Add it
            if (!m_UpdatePeriodically.Contains(_node))
                m_UpdatePeriodically.Add(_node);

            // Ensure a valid start time
            // If this is not set the very first request would fire immediately,
            // this would be very inefficient
            if (m_UpdatePeriodicallyLastChecked == DateTime.MinValue)
                m_UpdatePeriodicallyLastChecked = DateTime.Now;
        }

        /// <summary>
        /// Unregisters a node from being periodically updated.
        /// </summary>
        /// <param name="_node">_node.</param>
        public void UnregisterForPeriodicUpdate(CVSLNode _node)
        {
            m_UpdatePeriodically.Remove(_node);
        }

        /// <summary>
        /// Updates the container, updates all node in the queue.
        /// </summary>
        public void Update()
        {
            bool updateRequested = false;

            // Check if we need to do a periodic update
            if ((int)(DateTime.Now - m_UpdatePeriodicallyLastChecked).TotalSeconds > 0)
            {
                m_UpdatePeriodicallyLastChecked = DateTime.Now;

                if (m_UpdatePeriodically.Count > 0)
                {
                    // Recursive updates would be dangerous here, so we copy the non reactive node list
                    CVSLNode[] nodeCopies = new CVSLNode[m_UpdatePeriodically.Count];

                    m_UpdatePeriodically.CopyTo(nodeCopies);

                    // Update the non reactive nodes..
                    foreach(CVSLNode nonReactive in nodeCopies)
                    {
                        nonReactive.OnUpdate();
                        updateRequested = true;
                    }
                }
            }

            // Only one queued node is dequeued per call; remaining nodes wait for later calls,
            // which spreads the work over frames.
            if (m_UpdateQueue.Count > 0)
            {
                // Clear any registered updated nodes
                CVSLNode.UpdatedList.Clear();

                // Dequeue the node and update it,
                // this will generate calls (recursive) to all child nodes
                // that also need updating.
                m_UpdateQueue.Dequeue().OnUpdate();
                updateRequested = true;
            }

            // OnUpdated fires only when something actually ran.
            if (updateRequested && CDralaviaGenericDelegate<Action>.IsValid(OnUpdated))
                OnUpdated.Invoke();
        }

        /// <summary>
        /// Raised when the VSL system is started, this actually calls the OnVSLStarted of all nodes in the container.
        /// </summary>
        /// <param name="isNew">Bool indicating if this VSL script is new.</param>
        public void OnVSLStarted(bool isNew)
        {
            // Assumes every node is a CVSLNode; any other node type would produce a null cast
            // here.
            foreach (CNode node in m_Nodes)
            {
                (node as CVSLNode).OnVSLStarted(isNew);
            }
        }

        /// <summary>
        /// Parses the node container from XML.
        /// </summary>
        /// <param name="xml">xml.</param>
        public void ParseXML(string xml)
        {
            // Both overloads read the nodes section before the links section, because links refer
            // to nodes that must already exist.
            XmlDocument = XmlHelper.LoadXml(xml);
            XmlNode node = XmlDocument.DocumentElement;

            XmlNode nodesNode = node.ChildNodes.GetNamedItem("nodes");

            if (nodesNode != null)
            {
                foreach (XmlNode subNode in nodesNode.ChildNodes)
                {
                    ParseNode(subNode as XmlElement);
                }
            }

            XmlNode linksNode = node.ChildNodes.GetNamedItem("links");

            if (linksNode != null)
            {
                foreach (XmlNode linkNode in linksNode.ChildNodes)
                {
                    ParseLink(linkNode as XmlElement);
                }
            }
        }

        public void ParseXML(TextAsset xml)
        {
            XML = xml;
            // Keeps the XmlDocument and asset so that function containers retain their source.
            XmlDocument = new XmlDocument();
            XmlDocument.LoadXml(xml.text);

            XmlNode node = XmlDocument.DocumentElement;

            XmlNode nodesNode = node.ChildNodes.GetNamedItem("nodes");

            if (nodesNode != null)
            {
                foreach (XmlNode subNode in nodesNode.ChildNodes)
                {
                    ParseNode(subNode as XmlElement);
                }
            }

            XmlNode linksNode = node.ChildNodes.GetNamedItem("links");

            if (linksNode != null)
            {
                foreach (XmlNode linkNode in linksNode.ChildNodes)
                {
                    ParseLink(linkNode as XmlElement);
                }
            }
        }

        public void ParseNode(XmlElement element)
        {
            CNode n = CreateNodeFromXML(element);
            AddNode(n);
        }

        public void ParseLink(XmlElement element)
        {
            CNodeLink l = CreateNodeLinkFromXML(element);
            AddLink(l);
        }

        /// <summary>
        /// Adds a node to this container.
        /// </summary>
        /// <param name="node">Node.</param>
        public override void AddNode(CNode node)
        {
            CVSLNode vn = node as CVSLNode;

            // The parent must be set before base.AddNode, so that the node can reach its container
            // during registration.
            if (vn != null)
                vn.ParentContainer = this;

            base.AddNode(node);
        }

        /// <summary>
        /// Notifies a node in this container that it should be updated.
        /// This will trigger a call to OnUpdate on that node
        /// 
        /// Only one Update call per node per frame is performed to prevent
        /// recursive updates that form a loop. This will happen e.g. on an OnVSLStarted
        /// on a node with inputs.
        /// </summary>
        /// <param name="node">The node to be updated.</param>
        public void NotifyNodeNeedsUpdate(CVSLNode node)
        {
            if (node == null)
                throw new ArgumentException("Tried to add null node as needs update!", "node");

            // Listeners are notified before enqueueing; function nodes use this to forward the
            // request to their own parent container.
            if (CDralaviaGenericDelegate<Action<CVSLNode>>.IsValid(OnNodeRequestedUpdate))
                OnNodeRequestedUpdate.Invoke(node);

            m_UpdateQueue.Enqueue(node);
        }
    }

    /// <summary>
    /// The exec class having no real purpose except making the code clearer.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    public class CExec
    {
    }

    /// <summary>
    /// CNode contact for executing a node.
    /// </summary>
    [System.Reflection.Obfuscation(Feature = "renaming", ApplyToMembers = false)]
    [ContactFactoryAttribute("Exec Contact")]
    public class CExecContact : CGenericNodeContact<CExec>
    {
        private static bool m_DoExecutions = true;

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="Dralavia.VSL.CExecContact"/> do executions.
        /// </summary>
        /// <value><c>true</c> if do executions; otherwise, <c>false</c>.</value>
        public static bool DoExecutions
        {
            get { return m_DoExecutions; }
            set { m_DoExecutions = value; }
        }

        /// <summary>
        /// Delegate on executing node.
        /// </summary>
        public CDralaviaGenericDelegate<Action> OnExec;

        /// <summary>
        /// Gets a value indicating whether this instance UpdateNode.
        /// </summary>
        public bool UpdateNode = true;

        /// <summary>
        /// Gets a value indicating whether this instance allows multiple links.
        /// </summary>
        /// <value><c>true</c> if allows multiple links; otherwise, <c>false</c>.</value>
        public override bool AllowsMultipleLinks
        {
            get { return true; }
        }

        private float m_LastExecutionTime = -1;

        /// <summary>
        /// Gets or sets the last execution time.
        /// </summary>
        /// <value>The last execution time.</value>
        public float LastExecutionTime
        {
            get
            {
                return m_LastExecutionTime;
            }

            set
            {
                m_LastExecutionTime = value;
            }
        }

        /// <summary>
        /// Execute the instance.
        /// </summary>
        public new void Execute()
        {
            // Executions are suppressed globally when DoExecutions is off, and also while a
            // recursive update is running.
            if (DoExecutions && !CVSLNode.DoRecursiveUpdate)
            {
                // Unscaled time is used, so the timestamp is unaffected by Time.timeScale.
                m_LastExecutionTime = Time.unscaledTime;
                // Call event
                if (CDralaviaGenericDelegate<Action>.IsValid(OnExec))
                    OnExec.Invoke();

                // Execute output link when done
                if (ContactType == ContactTypeEnum.Output)
                {
                    // An output propagates along every link, since multiple links are allowed; an
                    // input instead updates its own node.
                    if (Connections.Count > 0)
                    {
                        // Walk the links
                        foreach (CNodeLink link in Connections)
                        {
                            CExecContact execContact = link.EndContact as CExecContact;
                            if (execContact != null)
                                execContact.Execute();
                        }
                    }
                }
                else
                {
                    // Update if necessary
                    CVSLNode node = Parent as CVSLNode;
                    if (node != null)
                    {
                        if (this.UpdateNode == true)
                        {
                            node.OnUpdate();
                        }
                    }
                }
            }
        }
    }
}
