using System.Collections.Generic;

/// <summary>
/// Localised texts by id. A text comes in the current Language, else in the DefaultLanguage; the
/// texts file (CDralaviaLocaXmlIO.XmlPath) is read on the first Get after the path is set.
/// </summary>
public class CDralaviaLocaManager
{
    private static CDralaviaLocaManager s_Instance = null;

    private string m_Language = "eng";
    private string m_DefaultLanguage = "eng";

    private Dictionary<int, Dictionary<string, string>> m_Texts = new Dictionary<int, Dictionary<string, string>>();
    private string m_TextsPath = string.Empty;

    public static CDralaviaLocaManager GetInstance()
    {
        if (s_Instance == null)
        {
            s_Instance = new CDralaviaLocaManager();
        }
        return s_Instance;
    }

    /// <summary>
    /// A missing text comes back as "#id#".
    /// </summary>
    public string Get(int _Id)
    {
        if (m_TextsPath != CDralaviaLocaXmlIO.XmlPath)
        {
            m_TextsPath = CDralaviaLocaXmlIO.XmlPath;
            m_Texts = CDralaviaLocaXmlIO.ReadTexts();
        }

        Dictionary<string, string> languages;
        string text;
        if (m_Texts.TryGetValue(_Id, out languages))
        {
            if (languages.TryGetValue(m_Language, out text) || languages.TryGetValue(m_DefaultLanguage, out text))
            {
                return text;
            }
        }
        return "#" + _Id + "#";
    }

    /// <summary>
    /// The text with the values put in at {0}, {1}, ...
    /// </summary>
    public string Get(int _Id, params object[] _Values)
    {
        return string.Format(Get(_Id), _Values);
    }

    public string Language
    {
        get { return m_Language; }
        set { m_Language = value; }
    }

    public string DefaultLanguage
    {
        get { return m_DefaultLanguage; }
        set { m_DefaultLanguage = value; }
    }
}
