/*
 * Parses configuration values from an XML element into a name-keyed map and reads them back by
 * name. Each child named global becomes a CGlobalValue typed by its type attribute, and group
 * entries recurse so nested globals land in their own dictionary. Lookups throw on unknown names,
 * and HasValue allows checking first.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class CGlobalValueSet
{
	private Dictionary<string, CGlobalValue> m_GlobalValuesString = new Dictionary<string, CGlobalValue>();

	public float GetFloat(string _globalName)
	{
		CGlobalValue cGlobalValue = m_GlobalValuesString[_globalName];
		return cGlobalValue.ValueFloat;
	}

	public int GetInt(string _globalName)
	{
		CGlobalValue cGlobalValue = m_GlobalValuesString[_globalName];
		return cGlobalValue.ValueInt;
	}

	public CGlobalValue GetValue(string _GroupName)
	{
		return m_GlobalValuesString[_GroupName];
	}

	public bool HasValue(string _globalName)
	{
		return m_GlobalValuesString.ContainsKey(_globalName);
	}

	public void Parse(Dralavia.Xml.XmlElement _XmlElement)
	{
		ParseValues(m_GlobalValuesString, _XmlElement);
	}

	/// <summary>
	/// Children with other names are skipped; an unrecognized type attribute falls through to a
	/// plain string value.
	/// </summary>
	private void ParseValues(Dictionary<string, CGlobalValue> _Container, Dralavia.Xml.XmlElement _XmlElement)
	{
		foreach (Dralavia.Xml.XmlElement childNode in _XmlElement.ChildNodes)
		{
			if (!(childNode.Name == "global"))
			{
				continue;
			}
			CGlobalValue cGlobalValue = new CGlobalValue();
			string valueName = childNode.GetAttribute("name");
			string valueType = childNode.GetAttribute("type");
			if (valueType == "int")
			{
				cGlobalValue.type = typeof(int);
				// int.Parse and float.Parse throw on malformed text; int.Parse uses the current culture, float.Parse the invariant culture.
				cGlobalValue.m_Value = int.Parse(childNode.GetAttribute("value"));
			}
			else if (valueType == "float")
			{
				cGlobalValue.type = typeof(float);
				cGlobalValue.m_Value = float.Parse(childNode.GetAttribute("value"), CultureInfo.InvariantCulture);
			}
			else if (valueType == "group")
			{
				cGlobalValue.type = typeof(Dictionary<string, CGlobalValue>);
				Dictionary<string, CGlobalValue> dictionary = new Dictionary<string, CGlobalValue>();
				cGlobalValue.m_Value = dictionary;
				// The group is added to its container after its children are parsed, so nesting
				// can go to any depth.
				ParseValues(dictionary, childNode);
			}
			else
			{
				cGlobalValue.type = typeof(string);
				cGlobalValue.m_Value = childNode.GetAttribute("value");
			}
			// Dictionary.Add throws on a duplicate name at the same level, including when Parse
			// runs twice on the same set.
			_Container.Add(valueName, cGlobalValue);
		}
	}
}
