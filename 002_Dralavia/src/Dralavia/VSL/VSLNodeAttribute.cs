using System;

using UnityEngine;

using Dralavia.Xml;

namespace Dralavia.VSL
{
    /// <summary>
    /// The vsl node attribute.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
    public class VSLNodeAttribute : NodeFactoryAttribute
    {
        /// <summary>
        /// Gets or sets the name of the node.
        /// </summary>
        /// <value>The name of the node.</value>
        public string NodeName
        {
            get
            {
                return m_NodeName;
            }

            set
            {
                m_NodeName = value;
            }
        }

        private string m_NodeName;

        /// <summary>
        /// Gets or sets the editor path.
        /// </summary>
        /// <value>The editor path.</value>
        public string EditorPath
        {
            get
            {
                return m_EditorPath;
            }

            set
            {
                m_EditorPath = value;
            }
        }

        private string m_EditorPath;

        /// <summary>
        /// Gets or sets a value indicating whether this instance is trigger node.
        /// </summary>
        /// <value><c>true</c> if this instance is trigger node; otherwise, <c>false</c>.</value>
        public bool IsTriggerNode
        {
            get
            {
                return m_IsTriggerNode;
            }

            set
            {
                m_IsTriggerNode = value;
            }
        }

        private bool m_IsTriggerNode;

        /// <summary>
        /// Gets or sets a value indicating whether node supports sending an execution.
        /// </summary>
        public bool CreateOutputExecutionNode
        {
            get
            {
                return m_CreateOutputExecutionNode;
            }
            set
            {
                m_CreateOutputExecutionNode = value;
            }
        }

        /// <summary>
        /// Defaults to true, so nodes get an output exec contact unless they opt out, as the
        /// function input and output nodes do.
        /// </summary>
        private bool m_CreateOutputExecutionNode = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="Dralavia.VSL.VSLNodeAttribute"/> class.
        /// </summary>
        /// <param name="name">Name of the node found in the uScript/Flow editor.</param>
        /// <param name="editorPath">Editor path, this is the path under which node should appear in the uScript/Flow editor.</param>
        public VSLNodeAttribute(string name, string editorPath)
            : base(name)
        {
            // The display name doubles as the factory name passed to the base constructor.
            m_NodeName = name;
            // Slash-terminated menu path such as "Math/".
            m_EditorPath = editorPath;
        }
    }
}
