using System;

/// <summary>
/// Names a node contact class for the contact factory: contacts declared in the graph XML are
/// created by this name.
/// </summary>
[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
public class ContactFactoryAttribute : Attribute
{
    private string m_Name;

    /// <summary>
    /// The factory name of the contact.
    /// </summary>
    public string Name
    {
        get { return m_Name; }
    }

    public ContactFactoryAttribute(string name)
    {
        m_Name = name;
    }
}
