using System;

using UnityEngine;

using Dralavia.Xml;

namespace Dralavia.VSL
{
    /// <summary>
    /// The get set bool variable node.
    /// </summary>
    [VSLNode("Get-Set Bool", "Variables/Bool/", IsTriggerNode = true)]
    [NodeInputContact("Value", typeof(CBoolContact))]
    [NodeOutputContact("Value", typeof(CBoolContact))]
    public class CBoolGetSetVariableNode : CGetSetVariableNode
    {
        /// <summary>
        /// Raises the get event.
        /// </summary>
        protected override void OnGet()
        {
            // Assumes the output contact exists and Variable is a bool variable node; otherwise
            // this throws a null reference.
            CGenericNodeContactValue<bool> valueContact = GetOutput("Value") as CGenericNodeContactValue<bool>;
            CBoolVariableNode variableNode = Variable as CBoolVariableNode;
            valueContact.Value = variableNode.Value;
            base.OnGet();
        }

        /// <summary>
        /// Updates the node.
        /// </summary>
        public override void Update()
        {
            base.Update();

            CGenericNodeContactValue<bool> valueContact = GetOutput("Value") as CGenericNodeContactValue<bool>;
            CBoolVariableNode variableNode = Variable as CBoolVariableNode;

            // Update out contact
            valueContact.Value = variableNode.Value;
        }

        /// <summary>
        /// Gets the type of the variable.
        /// </summary>
        /// <value>The type of the variable.</value>
        public override Type VariableType
        {
            get { return typeof(bool); }
        }

        /// <summary>
        /// Raises the set event.
        /// </summary>
        protected override void OnSet()
        {
            CGenericNodeContactValue<bool> outValueContact = GetOutput("Value") as CGenericNodeContactValue<bool>;

            CGenericNodeContactValue<bool> valueContact = GetInput("Value") as CGenericNodeContactValue<bool>;
            CBoolVariableNode variableNode = Variable as CBoolVariableNode;

            // Ensure updated in/out contacts
            valueContact.Update();

            // Update variable
            variableNode.Value = valueContact.Value;

            // Update out contact
            outValueContact.Value = variableNode.Value;
            base.OnSet();
        }
    }

    /// <summary>
    /// The CBoolVariable node.
    /// </summary>
    [VSLNode("Bool Variable", "Variables/Bool/", CreateOutputExecutionNode = false, IsTriggerNode = true)]
    public class CBoolVariableNode : CGenericVariableNode<bool>
    {
        /// <summary>
        /// Deserializes from save game.
        /// </summary>
        /// <param name="serialized">Serialized.</param>
        public override void DeSerializeFromSaveGame(IVSLSerializable serialized)
        {
            base.DeSerializeFromSaveGame(serialized);

            // The savegame value replaces the initial value from XML, so loading must follow
            // DeSerialize.
            m_Value = serialized.GetBool("v");
        }

        /// <summary>
        /// Deserialize from an XmlNode.
        /// </summary>
        /// <param name="myNode">My node.</param>
        public override void DeSerialize(XmlNode myNode)
        {
            base.DeSerialize(myNode);

            XmlHelper.ParseBool(myNode, "initialValue", out m_InitialValue);
            // A fresh node starts at its initial value until a savegame overrides it.
            m_Value = m_InitialValue;
        }
    }

    /// <summary>
    /// (LEGACY) Quest counter node, this can be used for counting the different quest items.
    /// </summary>
    [Obsolete("Use IntVariableNode/IntVariableCounterNode/IntGetSetNode instead")]
    [NodeInputContact("Increment", typeof(CBoolContact))]
    [NodeInputContact("Reset", typeof(CBoolContact))]
    [NodeOutputContact("Count", typeof(CIntContact))]
    public class CQuestCounterNode : CVSLNode
    {
        private int m_CounterValue = 0;

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <value>The value.</value>
        public int Value { get { return m_CounterValue; } }

        /// <summary>
        /// Updates the quest counter node.
        /// </summary>
        public override void Update()
        {
            base.Update();

            CGenericNodeContactValue<bool> incrementContact = GetInput("Increment") as CGenericNodeContactValue<bool>;
            CGenericNodeContactValue<bool> resetContact = GetInput("Reset") as CGenericNodeContactValue<bool>;

            CGenericNodeContactValue<int> countContact = GetOutput("Count") as CGenericNodeContactValue<int>;

            if (incrementContact != null)
            {
                if (incrementContact.Value)
                {
                    m_CounterValue++;

                    // Requeues itself, so a held Increment input keeps counting on each processed
                    // update.
                    ParentContainer.NotifyNodeNeedsUpdate(this);
                    ParentContainer.SetDirty();
                }
            }

            if (resetContact != null)
            {
                if (resetContact.Value)
                {
                    int lastValue = m_CounterValue;
                    m_CounterValue = 0;

                    // Resetting an already-zero counter does not requeue, which avoids an endless
                    // update loop.
                    if (lastValue != 0)
                    {
                        ParentContainer.NotifyNodeNeedsUpdate(this);
                        ParentContainer.SetDirty();
                    }
                }
            }

            if (countContact != null)
                countContact.Value = m_CounterValue;
        }

        public override void SerializeToSavegame(IVSLSerializable serialized)
        {
            base.SerializeToSavegame(serialized);
            // Always saved, independent of any SerializeToSaveGame flag.
            serialized.Set("c", m_CounterValue);
        }

        public override void DeSerializeFromSaveGame(IVSLSerializable serialized)
        {
            base.DeSerializeFromSaveGame(serialized);
            m_CounterValue = serialized.GetInt("c");
        }

        public override bool HasSavegameSerialization { get { return true; } }
    }

    /// <summary>
    /// The get set float variable node.
    /// </summary>
    [VSLNode("Get-Set Float", "Variables/Float/", IsTriggerNode = true)]
    [NodeInputContact("Value", typeof(CFloatContact))]
    [NodeOutputContact("Value", typeof(CFloatContact))]
    public class CFloatGetSetVariableNode : CGetSetVariableNode
    {
        /// <summary>
        /// Raises the get event.
        /// </summary>
        protected override void OnGet()
        {
            CGenericNodeContactValue<float> valueContact = GetOutput("Value") as CGenericNodeContactValue<float>;
            CFloatVariableNode variableNode = Variable as CFloatVariableNode;
            valueContact.Value = variableNode.Value;
            base.OnGet();
        }

        /// <summary>
        /// Updates the node.
        /// </summary>
        public override void Update()
        {
            base.Update();

            CGenericNodeContactValue<float> valueContact = GetOutput("Value") as CGenericNodeContactValue<float>;
            CFloatVariableNode variableNode = Variable as CFloatVariableNode;

            // Update out contact
            valueContact.Value = variableNode.Value;
        }

        /// <summary>
        /// Gets the type of the variable.
        /// </summary>
        /// <value>The type of the variable.</value>
        public override Type VariableType
        {
            get { return typeof(float); }
        }

        /// <summary>
        /// Raises the set event.
        /// </summary>
        protected override void OnSet()
        {
            CGenericNodeContactValue<float> outValueContact = GetOutput("Value") as CGenericNodeContactValue<float>;

            CGenericNodeContactValue<float> valueContact = GetInput("Value") as CGenericNodeContactValue<float>;
            CFloatVariableNode variableNode = Variable as CFloatVariableNode;

            // Ensure updated in/out contacts
            valueContact.Update();

            // Update variable
            variableNode.Value = valueContact.Value;

            // Update out contact
            outValueContact.Value = variableNode.Value;
            base.OnSet();
        }

        /// <summary>
        /// Raises the add event.
        /// </summary>
        protected override void OnAdd()
        {
            CGenericNodeContactValue<float> outValueContact = GetOutput("Value") as CGenericNodeContactValue<float>;

            CGenericNodeContactValue<float> valueContact = GetInput("Value") as CGenericNodeContactValue<float>;
            CFloatVariableNode variableNode = Variable as CFloatVariableNode;

            // Ensure updated in/out contacts
            valueContact.Update();

            // Update variable
            variableNode.Value += valueContact.Value;

            // Update out contact
            outValueContact.Value = variableNode.Value;
            
            // Completes through the same base hook as a set.
            base.OnSet();
        }
    }

    /// <summary>
    /// The CFloatVariable node.
    /// </summary>
    [VSLNode("Float Variable", "Variables/Float/", CreateOutputExecutionNode = false, IsTriggerNode = true)]
    public class CFloatVariableNode : CGenericVariableNode<float>
    {
        /// <summary>
        /// Deserializes from save game.
        /// </summary>
        /// <param name="serialized">Serialized.</param>
        public override void DeSerializeFromSaveGame(IVSLSerializable serialized)
        {
            base.DeSerializeFromSaveGame(serialized);

            m_Value = serialized.GetFloat("v");
        }

        /// <summary>
        /// Deserialize from an XmlNode.
        /// </summary>
        /// <param name="myNode">My node.</param>
        public override void DeSerialize(XmlNode myNode)
        {
            base.DeSerialize(myNode);

            XmlHelper.ParseFloat(myNode, "initialValue", out m_InitialValue);
            // A fresh node starts at its initial value until a savegame overrides it.
            m_Value = m_InitialValue;
        }
    }
}
