/*
 * Wraps a value that a factory delegate produces lazily. The first GetValue or implicit conversion
 * to T calls the factory, stores the result and clears the delegate, so later reads return the
 * stored value until a new CreateValueFunc is assigned.
 */
using System;

/// <summary>
/// Helps with performace when a value is frequently assessed, but rarely changed / set. 
/// </summary>
public class CCachedValue<T>
{
    private T m_Value;
    private Func<T> m_CreateValue = null;


    public Func<T> CreateValueFunc
    {
        get
        {
            return m_CreateValue;
        }
        set
        {
            m_CreateValue = value;
        }
    }


	public CCachedValue()
	{
        
	}

    public CCachedValue(Func<T> _CreateValue)
    {
        m_CreateValue = _CreateValue;
    }

    public static implicit operator T(CCachedValue<T> _CachedValue)
    {
        return _CachedValue.GetValue();
    }

    public T GetValue()
    {
        if(m_CreateValue != null)
        {
            m_Value = m_CreateValue();
            m_CreateValue = null;
        }
        return m_Value;
    }

    public override string ToString()
    {
        // A pending factory means no value has been produced yet, and ToString does not run it.
        if (m_CreateValue != null)
        {
            return "null";
        }
        return m_Value.ToString();
    }
}
