/*
 * Holds one combined delegate in m_Delegate, grown and shrunk through the + and - operators, and
 * calls it through the Invoke overload whose argument count matches T.
 */
using System;

/// <summary>
/// Multicast wrapper around a delegate type T. `x += handler` works on a null field: the operator
/// creates the wrapper. Removing from a null wrapper gives null.
/// </summary>
public class CDralaviaGenericDelegate<T> where T : Delegate
{
    private Delegate m_Delegate = null;

    public CDralaviaGenericDelegate()
    {
    }

    public bool Valid
    {
        get { return m_Delegate != null; }
    }

    public static bool IsValid(CDralaviaGenericDelegate<T> _Delegate)
    {
        return _Delegate != null && _Delegate.Valid;
    }

    public static CDralaviaGenericDelegate<T> operator +(CDralaviaGenericDelegate<T> _Delegate, T _Handler)
    {
        if (_Delegate == null)
        {
            _Delegate = new CDralaviaGenericDelegate<T>();
        }
        // Delegate.Combine with a null field returns the handler alone, so the first += needs no
        // special case; each later add appends, and a handler added twice runs twice.
        _Delegate.m_Delegate = Delegate.Combine(_Delegate.m_Delegate, _Handler);
        return _Delegate;
    }

    public static CDralaviaGenericDelegate<T> operator -(CDralaviaGenericDelegate<T> _Delegate, T _Handler)
    {
        if (_Delegate != null)
        {
            // Removing the last handler leaves m_Delegate null, so Valid turns false and Invoke
            // does nothing.
            _Delegate.m_Delegate = Delegate.Remove(_Delegate.m_Delegate, _Handler);
        }
        return _Delegate;
    }

    public void Invoke()
    {
        if (m_Delegate != null)
        {
            ((Action)m_Delegate)();
        }
    }

    public void Invoke<A>(A _Arg)
    {
        if (m_Delegate != null)
        {
            ((Action<A>)m_Delegate)(_Arg);
        }
    }

    public void Invoke<A, B>(A _Arg1, B _Arg2)
    {
        if (m_Delegate != null)
        {
            ((Action<A, B>)m_Delegate)(_Arg1, _Arg2);
        }
    }
}
