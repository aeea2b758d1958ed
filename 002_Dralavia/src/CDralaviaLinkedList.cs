using System.Collections.Generic;

namespace ValnoVex.Common.Utility
{
    /// <summary>
    /// The framework's linked list; it is the BCL LinkedList under the framework's name.
    /// </summary>
    public class CDralaviaLinkedList<T> : LinkedList<T>
    {
    }
}
