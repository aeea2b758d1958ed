using System;
using System.Collections.Generic;

using UnityEngine;

using Dralavia.Xml;

namespace Dralavia.VSL
{
    /// <summary>
    /// Base class for typed variable nodes.
    /// </summary>
    /// <typeparam name="T">The type of the variable.</typeparam>
    public class CGenericVariableNode<T> : CVariableNode where T : IComparable<T>
    {
        protected T m_Value;

        /// <summary>
        /// Gets the value of this item.
        /// </summary>
        public T Value
        {
            get
            {
                return m_Value;
            }
            set
            {
                // Marks the container dirty only on a real change. For reference types, m_Value
                // must not be null here.
                if (!m_Value.Equals(value))
                    ParentContainer.SetDirty();
                m_Value = value;
            }
        }

        protected T m_InitialValue;

        /// <summary>
        /// Gets or sets the initial value of this item.
        /// </summary>
        public T InitialValue
        {
            get
            {
                return m_InitialValue;
            }

            set
            {
                m_InitialValue = value;
            }
        }

        /// <summary>
        /// Gets the type of the variable.
        /// </summary>
        /// <value>The type of the variable.</value>
        public override Type VariableType
        {
            get { return typeof(T); }
        }

        /// <summary>
        /// Gets a value indicating whether this instance has savegame serialization.
        /// </summary>
        /// <value><c>true</c> if this instance has savegame serialization; otherwise, <c>false</c>.</value>
        public override bool HasSavegameSerialization
        {
            get { return SerializeToSaveGame; }
        }

        /// <summary>
        /// Serializes to IVSLSerializable container (save game).
        /// </summary>
        /// <param name="serialized">Serialized.</param>
        public override void SerializeToSavegame(IVSLSerializable serialized)
        {
            base.SerializeToSavegame(serialized);
            if(SerializeToSaveGame)
                serialized.Set("v", m_Value.ToString());
        }

        /// <summary>
        /// Serialize this node in the specified XML node, the serialized contacts are used to provide information about serialized node contacts.
        /// </summary>
        /// <param name="myNode">The XML node in which to serialize</param>
        /// <param name="serializedContacts">A dictionary between serialized node contacts and the XML element in which they were serialized.</param>
        /// <param name="useReflection">Indicates whether reflection is needed to serialize certain properties.</param>
        public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
        {
            base.Serialize(myNode, serializedContacts, useReflection);
            XmlHelper.AddAttribute(myNode, "initialValue", m_InitialValue.ToString());
        }
    }
}
