namespace Dralavia.VSL
{
    /// <summary>
    /// A contact of type T. T may be a marker type without a value, as CExec is for execution
    /// contacts; CGenericNodeContactValue holds a value of T.
    /// </summary>
    /// <typeparam name="T">The contact type.</typeparam>
    public class CGenericNodeContact<T> : CTypedNodeContact
    {
    }
}
