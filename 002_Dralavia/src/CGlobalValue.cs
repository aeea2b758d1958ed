/*
 * Holds one typed configuration value or a named group of them: the type field tags what m_Value
 * contains, each typed property checks that tag and throws GameConfigException on a mismatch, and
 * the Get helpers look a name up inside a group and read it through those checks.
 */
using System;
using System.Collections.Generic;

public class CGlobalValue
{
	public System.Type type;

	public object m_Value;

	public string ValueString
	{
		get
		{
			if (type == typeof(string))
			{
				return (string)m_Value;
			}
			throw new GameConfigException("m_Value is not of type string");
		}
	}

	public int ValueInt
	{
		get
		{
			if (type == typeof(int))
			{
				return (int)m_Value;
			}
			throw new GameConfigException("m_Value is not of type int");
		}
	}

	public float ValueFloat
	{
		get
		{
			if (type == typeof(float))
			{
				return (float)m_Value;
			}
			throw new GameConfigException("m_Value is not of type float");
		}
	}

	public Dictionary<string, CGlobalValue> ValueGroup
	{
		get
		{
			if (type == typeof(Dictionary<string, CGlobalValue>))
			{
				return (Dictionary<string, CGlobalValue>)m_Value;
			}
			throw new GameConfigException("m_Value is not of type Dictionary<string, CGlobalValue>");
		}
	}

	/// <summary>
	/// Works only on a group value; a missing name throws from the dictionary indexer, a wrong type
	/// from ValueFloat.
	/// </summary>
	public float GetFloat(string _globalName)
	{
		CGlobalValue cGlobalValue = ValueGroup[_globalName];
		return cGlobalValue.ValueFloat;
	}

	public int GetInt(string _globalName)
	{
		CGlobalValue cGlobalValue = ValueGroup[_globalName];
		return cGlobalValue.ValueInt;
	}

	public string GetValueString(string _globalName)
	{
		CGlobalValue cGlobalValue = ValueGroup[_globalName];
		return cGlobalValue.ValueString;
	}

	public CGlobalValue GetValue(string _GroupName)
	{
		return ValueGroup[_GroupName];
	}
}
