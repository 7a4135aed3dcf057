using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

public static class XmlHelper
{
    /// <summary>
    /// Returns false when nothing loads from Resources. An asset that is not a TextAsset makes the
    /// cast throw.
    /// </summary>
    public static bool XmlDictionary(string resource, ref Dictionary<string, string> dict, bool inLowerCase = false)
    {
        // Extract XML file
        TextAsset textAsset = (TextAsset)Resources.Load(resource);
        if (textAsset == null)
        {
            return false;
        }

        return XmlDictionary(textAsset, ref dict, inLowerCase);
    }

    /// <summary>
    /// Each element under the root becomes an entry: its name is the key (lower-cased when asked),
    /// its text the value. Returns false when the text is not well-formed XML.
    /// </summary>
    public static bool XmlDictionary(TextAsset textAsset, ref Dictionary<string, string> dict, bool inLowerCase = false)
    {
        XmlDocument document = new XmlDocument();
        try
        {
            document.LoadXml(textAsset.text);
        }
        catch (XmlException)
        {
            return false;
        }

        foreach (XmlNode node in document.DocumentElement.ChildNodes)
        {
            if (node.NodeType == XmlNodeType.Element)
            {
                dict[inLowerCase ? node.Name.ToLower() : node.Name] = node.InnerText;
            }
        }
        return true;
    }
}
