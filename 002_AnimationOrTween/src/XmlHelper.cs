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

        return XmlDictionary(textAsset, ref dict);
    }

    public static bool XmlDictionary(TextAsset textAsset, ref Dictionary<string, string> dict, bool inLowerCase = false)
    {
        return true;
    }
}
