namespace Dralavia.VSL
{
    /// <summary>
    /// A contact that carries a value, read and written untyped so that contacts of any type can be
    /// copied between nodes.
    /// </summary>
    public class CTypedNodeContact : CNodeContact
    {
        /// <summary>
        /// Gets the value of the contact; contacts without a value give null.
        /// </summary>
        public virtual object GetValueAsObject()
        {
            return null;
        }

        /// <summary>
        /// Sets the value of the contact; contacts without a value ignore it.
        /// </summary>
        public virtual void SetValueAsObject(object value)
        {
        }

        /// <summary>
        /// An input takes the value of the output it is linked to; an output keeps its own.
        /// </summary>
        public void Update()
        {
            if (ContactType == ContactTypeEnum.Input && Connections.Count > 0)
            {
                CTypedNodeContact source = Connections[0].StartContact as CTypedNodeContact;
                if (source != null)
                    SetValueAsObject(source.GetValueAsObject());
            }
        }
    }
}
