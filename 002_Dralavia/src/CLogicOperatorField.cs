/*
 * Two fixed-size arrays of flags that convert to a single bool: CBoolAndField is true only when
 * every flag is set, and CBoolOrField is true when at least one is. Flags are set through the
 * indexer and start false, so a size of zero converts to true for AND and to false for OR.
 */
using UnityEngine;

public struct CBoolAndField
{
    private bool[] m_Bools;

    public CBoolAndField(int _NumFields)
    {
        m_Bools = new bool[_NumFields];
    }
    public bool this[int i]
    {
        get { return m_Bools[i]; }
        set { m_Bools[i] = value; }
    }

    public static implicit operator bool(CBoolAndField _BoolField)
    {
        for (int i = 0; i < _BoolField.m_Bools.Length; i++)
        {
            if (!_BoolField.m_Bools[i])
            {
                return false;
            }
        }
        return true;

    }


}

public struct CBoolOrField
{
    private bool[] m_Bools;
	
	public CBoolOrField(int _NumFields)
    {
        m_Bools = new bool[_NumFields];
    }
    public bool this[int i]
    {
        get { return m_Bools[i]; }
        set { m_Bools[i] = value; }
    }

    public static implicit operator bool(CBoolOrField _BoolField)
    {
        for (int i = 0; i < _BoolField.m_Bools.Length; i++)
        {
            if (_BoolField.m_Bools[i])
            {
                return true;
            }
        }
        return false;
    }
}
