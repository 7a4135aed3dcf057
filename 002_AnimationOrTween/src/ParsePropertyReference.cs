/*
 * Turns strings shaped like "[resource,key,...]" into values read from a JSON text asset under
 * Resources. On any failure the out value stays the original string and the method returns false.
 * One reader uses the second and third parts as nested keys. The other uses the second part and
 * the name of the running platform.
 */
using System;
using SimpleJSON;
using UnityEngine;

public static class ParsePropertyReference
{
    public static bool IsPropertyReference(string value)
    {
        if (!value.StartsWith("[") || !value.EndsWith("]") || !value.Contains(","))
        {
            return false;
        }
        return true;
    }

    public static bool TryParsePropertyReference(string value, out string oAnswer)
    {
        oAnswer = value;
        if (!IsPropertyReference(value))
        {
            return false;
        }

        // Brackets and commas all act as separators and empty pieces are dropped, so
        // "[Res,Key,Sub]" gives Res, Key and Sub.
        string[] values = value.Split(new char[] { ',', '[' , ']' }, StringSplitOptions.RemoveEmptyEntries);

        // Verify proper formatting
        if (values.Length < 2)
        {
            return false;
        }

        // Attempt to load the text
        TextAsset assetFile = (TextAsset)Resources.Load(values[0]);
        if (!assetFile || string.IsNullOrEmpty(assetFile.text))
        {
            return false;
        }

        JSONNode assetValue = JSON.Parse(assetFile.text);

        try 
        {
             // If there are only two pieces, the index here is out of range; the catch turns that
             // into a false result.
             oAnswer = assetValue[values[1]][values[2]];
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

    public static bool TryParsePlatformPropertyReference(string value, out string oAnswer)
    {
        oAnswer = value;
        if (!IsPropertyReference(value))
        {
            return false;
        }

        string[] values = value.Split(new char[] { ',', '[', ']' }, StringSplitOptions.RemoveEmptyEntries);

        // Verify proper formatting
        if (values.Length < 1)
        {
            return false;
        }
        
        // Attempt to load the text
        TextAsset assetFile = (TextAsset)Resources.Load(values[0]);
        if (!assetFile || string.IsNullOrEmpty(assetFile.text))
        {
            return false;
        }

        JSONNode assetValue = JSON.Parse(assetFile.text);

        try 
        {
            // The inner key is the runtime platform's enum name, so the JSON holds one entry per
            // platform.
            oAnswer = assetValue[values[1]][Application.platform.ToString()];
        }
        catch (Exception)
        {
            return false;
        }
        return true;
    }

}
