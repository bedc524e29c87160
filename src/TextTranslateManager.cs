/*
 * Turns a text asset from Resources into a lookup from lowercased keys to strings:
 * LoadLanguageAsset reads the asset line by line, drops empty lines and passes the rest to
 * LoadLanguage, which splits each trimmed line on '|'.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using System.IO;

public class TextTranslateManager
{
    public static Dictionary<string, string> LoadLanguageAsset(string assettextname)
    {
        List<string> asset = new List<string>();
        TextAsset searchedAsset = (TextAsset)Resources.Load(assettextname, typeof(TextAsset));
        using (StringReader reader = new StringReader(searchedAsset.text))
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                // Handle blank lines
                if (String.IsNullOrEmpty(line))
                {
                    continue;
                }
                asset.Add(line);
            }
        }
        return LoadLanguage(asset);
    }
    /// <summary>
    /// Only lines with at least two cells count, and cells after the second are ignored; two keys
    /// that are equal after lowercasing make Dictionary.Add throw.
    /// </summary>
    public static Dictionary<string, string> LoadLanguage(List<string> langfintext)
    {
        Dictionary<string, string> outputDict = new Dictionary<string, string>();
        outputDict.Clear();

        foreach (string test in langfintext)
        {
            string[] cellArray = test.Trim().Split('|');
            if (cellArray.Length > 1)
            {
                var key = cellArray[0];
                var value = cellArray[1];
                if (key != null && value != null)
                {
                    var keySansMaj = key.ToLower();
                    outputDict.Add(keySansMaj, value);
                }
               
            }
        }
        return outputDict;
    }
}
