using System.Collections.Generic;
using System.Xml.Linq;
using System.Xml.Serialization;
using UnityEngine;

public static class XMLUtils
{
    /// <summary>
    /// Reads an XML TextAsset whose root holds one element per entry (deserialized as T) and
    /// keys the entries by T's public `id` field.
    /// </summary>
    public static Dictionary<string, T> LoadDatabase<T>(string resourcePath)
    {
        var serializer = new XmlSerializer(typeof(T));
        var idField = typeof(T).GetField("id");
        var database = new Dictionary<string, T>();

        foreach (var element in XDocument.Parse(Resources.Load<TextAsset>(resourcePath).text).Root.Elements())
        {
            var entry = (T)serializer.Deserialize(element.CreateReader());
            database[(string)idField.GetValue(entry)] = entry;
        }
        return database;
    }
}
