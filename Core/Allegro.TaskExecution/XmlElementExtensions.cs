/*
 * Round-trips objects through XmlSerializer: an object becomes the root element of a fresh
 * document, and an element is read back as a given type, with null giving null.
 */
namespace Allegro.TaskExecution;

using System;
using System.Xml;
using System.Xml.Serialization;

/// <summary>
/// XML form of the tasks and attachments a job carries.
/// </summary>
public static class XmlElementExtensions
{
    public static XmlElement ToXmlElement( this object value )
    {
        var document = new XmlDocument();
        // Disposing the writer completes the appended content before the root element is read.
        using( var writer = document.CreateNavigator().AppendChild() )
            new XmlSerializer( value.GetType() ).Serialize( writer, value );
        return document.DocumentElement;
    }

    public static object FromXmlElement( this Type type, XmlElement element )
    {
        return element == null ? null : new XmlSerializer( type ).Deserialize( new XmlNodeReader( element ) );
    }
}
