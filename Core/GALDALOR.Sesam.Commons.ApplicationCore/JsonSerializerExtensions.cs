/*
 * Adapts the stream-based IJsonSerializer to strings. Serializing writes to a memory stream in
 * Basic mode and reads the result back as UTF-8 text. Both deserializing overloads write the
 * string as UTF-8 into a memory stream, rewind it and pass the stream to the serializer.
 */
namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    using System;
    using System.IO;
    using System.Text;

    public static class JsonSerializerExtensions
    {
        #region Public Methods and Operators

        public static string SerializeToString(this IJsonSerializer serializer, object instance)
        {
            using (var stream = new MemoryStream())
            {
                serializer.Serialize(stream, instance, JsonSerializationMode.Basic);
                // Rewinds after writing; otherwise the reader would start at the end and return an
                // empty string.
                stream.Position = 0;
                using (var textReader = new StreamReader(stream, Encoding.UTF8))
                {
                    return textReader.ReadToEnd();
                }
            }
        }

        public static T DeserializeFromString<T>(this IJsonSerializer serializer, string json)
        {
            using (var stream = new MemoryStream())
            {
                using (var textReader = new StreamWriter(stream, Encoding.UTF8))
                {
                    textReader.Write(json);
                    // Flush pushes the buffered text into the stream before rewinding.
                    // Deserializing stays inside the writer's using block because disposing the
                    // writer also closes the stream.
                    textReader.Flush();
                    stream.Position = 0;

                    return serializer.Deserialize<T>(stream);
                }
            }
        }

        public static object DeserializeFromString(this IJsonSerializer serializer, string json, Type targetType)
        {
            using (var stream = new MemoryStream())
            {
                using (var textReader = new StreamWriter(stream, Encoding.UTF8))
                {
                    textReader.Write(json);
                    textReader.Flush();
                    stream.Position = 0;

                    return serializer.Deserialize(stream, targetType);
                }
            }
        }

        #endregion
    }
}
