/*
 * Reads and writes indented JSON through two Newtonsoft serializers. The basic one is used for
 * every read and by default for writes; it writes a type name only where the runtime type differs
 * from the declared one and checks every type name it reads through ProjectTypesBinder. The
 * extended one, chosen only by the Extended mode when writing, writes a type name for every
 * object, leaves out null values and uses an XML-compatible contract resolver. Converters
 * registered at any time are added to both serializers and affect only later calls.
 */
namespace GALDALOR.Sesam.Commons.ApplicationCore
{
    using System;
    using System.IO;
    using System.Linq;
    using System.Xml.Serialization;

    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;

    public class JsonSerializer : IJsonSerializer
    {
        private readonly Newtonsoft.Json.JsonSerializer jsonSerializer;

        private readonly Newtonsoft.Json.JsonSerializer extendedJsonSerializer;

        public JsonSerializer()
        {
            this.jsonSerializer = new Newtonsoft.Json.JsonSerializer { Formatting = Formatting.Indented, TypeNameHandling = TypeNameHandling.Auto, DefaultValueHandling = DefaultValueHandling.Include, SerializationBinder = new ProjectTypesBinder() };

            this.extendedJsonSerializer = new Newtonsoft.Json.JsonSerializer
                                              {
                                                  Formatting = Formatting.Indented,
                                                  TypeNameHandling = TypeNameHandling.Objects,
                                                  DefaultValueHandling = DefaultValueHandling.Include,
                                                  NullValueHandling = NullValueHandling.Ignore,
                                                  ContractResolver = new XmlCompatibleContractResolver()
                                              };
        }

        /// <summary>
        /// Each call adds a new converter to both serializers, so registering the same T twice adds
        /// a second pair rather than replacing the first.
        /// </summary>
        public void RegisterConverter<T>(Func<T, object> write, Func<Type, string, T> read)
        {
            this.jsonSerializer.Converters.Add(new GenericJsonConverter<T>(write, read));
            this.extendedJsonSerializer.Converters.Add(new GenericJsonConverter<T>(write, read));
        }

        public void RegisterConverter<T>(Func<T, object> write, Func<string, T> read)
        {
            this.jsonSerializer.Converters.Add(new GenericJsonConverter<T>(write, read));
            this.extendedJsonSerializer.Converters.Add(new GenericJsonConverter<T>(write, read));
        }

        public T Deserialize<T>(Stream stream)
        {
            // Disposing the StreamReader also closes the caller's stream, so the stream cannot be
            // read again after this call.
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
            // An unknown mode throws here, after the writer is created but before any JSON is
            // written.
            Newtonsoft.Json.JsonSerializer GetSerializer()
            {
                switch (mode)
                {
                    case JsonSerializationMode.Basic:
                        return this.jsonSerializer;
                    case JsonSerializationMode.Extended:
                        return this.extendedJsonSerializer;
                    default:
                        throw new ArgumentOutOfRangeException("mode", mode, null);
                }
            }

            try
            {
                // The StreamWriter is not disposed and CloseOutput is false so the caller's stream
                // stays open; Flush pushes the buffered text into it before returning.
                var sw = new StreamWriter(stream);
                using (var jsonWriter = new JsonTextWriter(sw) { CloseOutput = false })
                {
                    GetSerializer().Serialize(jsonWriter, instance);
                    sw.Flush();
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Binds the type names in the JSON that is read only to the project's own types, enums, the
        /// System value types, strings, objects, arrays and the framework's collections of these, so
        /// that a file cannot make the reader create any other type.
        /// </summary>
        private sealed class ProjectTypesBinder : DefaultSerializationBinder
        {
            public override Type BindToType(string assemblyName, string typeName)
            {
                // The base binder resolves the name to a Type first; only a resolved type is then
                // checked against the allowed set.
                var type = base.BindToType(assemblyName, typeName);
                return IsAllowed(type) ? type : throw new JsonSerializationException($"Type '{typeName}' is not allowed in the JSON.");
            }

            private static bool IsAllowed(Type type)
            {
                // Arrays are judged by their element type, so string[][] recurses twice and is
                // allowed because string is.
                if (type.IsArray)
                {
                    return IsAllowed(type.GetElementType());
                }

                // Only the first namespace segment is compared, so "GALDALOR.Sesam.Commons"
                // matches "GALDALOR"; a type without a namespace becomes an empty string and fails
                // this part.
                var ownOrData = type == typeof(string) || type == typeof(object) || type.IsEnum || (type.IsValueType && type.Namespace == "System")
                                || type.Namespace is "System.Collections" or "System.Collections.Generic" or "System.Collections.ObjectModel"
                                || (type.Namespace ?? string.Empty).Split('.')[0] is "GALDALOR" or "MELVENIX" or "OBBEBEX";
                // Generic arguments are checked recursively, so List<Dictionary<string, int>>
                // passes while a list of a type from System.Diagnostics is rejected.
                return ownOrData && type.GetGenericArguments().All(IsAllowed);
            }
        }
    }
}
