using System;
using System.Collections.Generic;

using Dralavia.Xml;

namespace Dralavia.VSL
{
    /// <summary>
    /// Base class of variable nodes: a value that get-set nodes read and write.
    /// </summary>
    public abstract class CVariableNode : CVSLNode
    {
        /// <summary>
        /// Whether the value is kept in the savegame; read from the "serializeToSaveGame"
        /// attribute.
        /// </summary>
        public bool SerializeToSaveGame;

        /// <summary>
        /// Gets the type of the variable.
        /// </summary>
        public abstract Type VariableType { get; }

        public override void DeSerialize(XmlNode myNode)
        {
            base.DeSerialize(myNode);
            XmlHelper.ParseBool(myNode, "serializeToSaveGame", out SerializeToSaveGame);
        }

        public override void Serialize(XmlNode myNode, Dictionary<CNodeContact, XmlElement> serializedContacts, bool useReflection)
        {
            base.Serialize(myNode, serializedContacts, useReflection);
            XmlHelper.AddAttribute(myNode, "serializeToSaveGame", SerializeToSaveGame.ToString());
        }
    }
}
