namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    using System;
    using System.IO;
    using System.Xml.Serialization;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    /// <summary>
    /// Holds two preconfigured serializers. Basic writes type names only where the runtime type
    /// differs from the declared one. Extended writes a type name on every object, omits null
    /// members and resolves contracts with XmlCompatibleContractResolver.
    /// </summary>
    public class JsonSerializer : IJsonSerializer
    {
        private readonly Newtonsoft.Json.JsonSerializer jsonSerializer;

        private readonly Newtonsoft.Json.JsonSerializer extendedJsonSerializer;

        public JsonSerializer()
        {
            this.jsonSerializer = new Newtonsoft.Json.JsonSerializer { Formatting = Formatting.Indented, TypeNameHandling = TypeNameHandling.Auto, DefaultValueHandling = DefaultValueHandling.Include };

            this.extendedJsonSerializer = new Newtonsoft.Json.JsonSerializer
                                              {
                                                  Formatting = Formatting.Indented,
                                                  TypeNameHandling = TypeNameHandling.Objects,
                                                  DefaultValueHandling = DefaultValueHandling.Include,
                                                  NullValueHandling = NullValueHandling.Ignore,
                                                  ContractResolver = new XmlCompatibleContractResolver()
                                              };
        }

        public void RegisterConverter<T>(Func<T, object> write, Func<Type, string, T> read)
        {
            // Converters go on both serializers so a registered type reads and writes the same way
            // in either mode. Register them before the first call that handles the type.
            this.jsonSerializer.Converters.Add(new GenericJsonConverter<T>(write, read));
            this.extendedJsonSerializer.Converters.Add(new GenericJsonConverter<T>(write, read));
        }

        public void RegisterConverter<T>(Func<T, object> write, Func<string, T> read)
        {
            this.jsonSerializer.Converters.Add(new GenericJsonConverter<T>(write, read));
            this.extendedJsonSerializer.Converters.Add(new GenericJsonConverter<T>(write, read));
        }

        /// <summary>
        /// Reading always uses the basic serializer, whatever mode wrote the data. Disposing the
        /// reader also closes the caller's stream.
        /// </summary>
        public T Deserialize<T>(Stream stream)
        {
            using (var sr = new StreamReader(stream))
            using (var jsonReader = new JsonTextReader(sr))
            {
                try
                {
                    return this.jsonSerializer.Deserialize<T>(jsonReader);
                }
                catch (Exception)
                {
                    throw;
                }
            }
        }

        public object Deserialize(Stream stream, Type targetType)
        {
            using (var sr = new StreamReader(stream))
            using (var jsonReader = new JsonTextReader(sr))
            {
                return this.jsonSerializer.Deserialize(jsonReader, targetType);
            }
        }

        public void Serialize(Stream stream, object instance, JsonSerializationMode mode = JsonSerializationMode.Basic)
        {
            Newtonsoft.Json.JsonSerializer GetSerializer()
            {
                switch (mode)
                {
                    case JsonSerializationMode.Basic:
                        return this.jsonSerializer;
                    case JsonSerializationMode.Extended:
                        return this.extendedJsonSerializer;
                    default:
                        // Any mode value outside the two known ones throws, and nothing is
                        // written.
                        throw new ArgumentOutOfRangeException("mode", mode, null);
                }
            }

            try
            {
                // The StreamWriter is not disposed, and the JsonTextWriter does not close it, so
                // the caller's stream stays open after writing.
                var sw = new StreamWriter(stream);
                using (var jsonWriter = new JsonTextWriter(sw) { CloseOutput = false })
                {
                    GetSerializer().Serialize(jsonWriter, instance);
                    // Without this flush, text buffered in the StreamWriter would never reach the
                    // stream.
                    sw.Flush();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
    }
}
