using System;
using System.Globalization;

using Dralavia.VSL;

/// <summary>
/// A contact holding a value of type T, passed along links from outputs to inputs.
/// </summary>
/// <typeparam name="T">The value type.</typeparam>
public class CGenericNodeContactValue<T> : CGenericNodeContact<T>
{
    private T m_Value;

    /// <summary>
    /// Gets or sets the value of the contact.
    /// </summary>
    public T Value
    {
        get { return m_Value; }
        set { m_Value = value; }
    }

    public override object GetValueAsObject()
    {
        return m_Value;
    }

    /// <summary>
    /// A value of another type is converted to T: the text written in the graph XML ("3" for an
    /// int, "0.5" for a float in invariant culture, "True" for a bool, a member name for an enum),
    /// or the value of a linked contact of another type (an int into a float contact).
    /// </summary>
    public override void SetValueAsObject(object value)
    {
        if (value != null && !(value is T))
        {
            value = typeof(T).IsEnum ? Enum.Parse(typeof(T), value.ToString())
                                     : Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
        }
        m_Value = (T)value;
    }
}
