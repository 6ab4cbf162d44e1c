/*
 * Saves objects to XML files and loads them back as T, sharing one serializer per T that is built
 * once in a static field.
 */
namespace MELVENIX.Sesam.Wind.Helpers.Core;

using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;

public static class XmlSerialization<T> where T : class
{
    public static readonly XmlSerializer Serializer = 
        new XmlSerializer(typeof(T));

    public static void Serialize(object serializedObject, string targetXmlFile)
    {
        // UTF8Encoding(false) writes UTF-8 without a byte-order mark, and Indent puts each element
        // on its own line.
        XmlWriterSettings settings = 
            new XmlWriterSettings { Indent = true, Encoding = new UTF8Encoding(false) };
        using (XmlWriter writer = XmlWriter.Create(targetXmlFile, settings))
        {
            Serializer.Serialize(writer, serializedObject);
        }
    }

    public static T Deserialize(string sourceXmlFileName)
    {
        // A missing file returns null instead of throwing.
        if (!File.Exists(sourceXmlFileName))
            return null;

        using var reader = new StreamReader(sourceXmlFileName);
        return Serializer.Deserialize(reader) as T;
    }
}
