using System.Collections.Generic;
using Dralavia.Xml;

/// <summary>
/// Reads the texts file: a root element holding one element per text,
/// &lt;text id="3" eng="..." ger="..."/&gt;, with one attribute per language code.
/// </summary>
public class CDralaviaLocaXmlIO
{
    // Asset path of the texts file; set by CLanguageManager.Init.
    public static string XmlPath = string.Empty;

    /// <summary>
    /// Texts by id, each by language code.
    /// </summary>
    public static Dictionary<int, Dictionary<string, string>> ReadTexts()
    {
        Dictionary<int, Dictionary<string, string>> texts = new Dictionary<int, Dictionary<string, string>>();

        XmlDocument document = new XmlDocument();
        document.Load(XmlPath, !CDralaviaAppInfo.IsInEditor(), false);

        foreach (XmlNode textNode in document.DocumentElement.ChildNodes)
        {
            Dictionary<string, string> languages = new Dictionary<string, string>();
            foreach (XmlNode attribute in textNode.Attributes)
            {
                if (attribute.Name != "id")
                {
                    languages[attribute.Name] = attribute.InnerText;
                }
            }
            texts[int.Parse(((XmlElement)textNode).GetAttribute("id"))] = languages;
        }
        return texts;
    }
}
