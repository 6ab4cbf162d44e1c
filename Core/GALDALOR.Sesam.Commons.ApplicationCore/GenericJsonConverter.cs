/*
 * Converts values of T to and from JSON through two delegates. On write, the writer delegate maps
 * the instance to an object that the serializer then writes normally. On read, the JSON token is
 * first read as a string and passed, with the requested type, to the reader delegate.
 */
namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    using System;

    using Newtonsoft.Json;

    public class GenericJsonConverter<T> : JsonConverter
    {
        private readonly Func<Type, string, T> read;

        private readonly Func<T, object> write;

        public GenericJsonConverter(Func<T, object> write, Func<string, T> read)
        {
            this.write = write;
            // Adapts a reader that takes only the string by ignoring the requested type.
            this.read = (type, s) => read(s);
        }

        public GenericJsonConverter(Func<T, object> write, Func<Type, string, T> read)
        {
            this.write = write;
            this.read = read;
        }

        public override bool CanConvert(Type objectType)
        {
            // Unwrapping Nullable lets a struct T also cover T? properties; IsAssignableFrom also
            // accepts types derived from T.
            Type underlyingType = Nullable.GetUnderlyingType(objectType) ?? objectType;

            return typeof(T).IsAssignableFrom(underlyingType);
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, Newtonsoft.Json.JsonSerializer serializer)
        {
            if (reader.TokenType == JsonToken.Null)
            {
                return null;
            }
            // A non-null token is read as a string, so the JSON must hold a value the serializer
            // can read as one.
            var s = serializer.Deserialize<string>(reader);

            return this.read(objectType, s);
        }

        public override void WriteJson(JsonWriter writer, object value, Newtonsoft.Json.JsonSerializer serializer)
        {
            if (value == null)
            {
                serializer.Serialize(writer, null);
            } else
            {
                var instance = (T)value;
                
                serializer.Serialize(writer, this.write(instance));
            }
        }
    }
}
