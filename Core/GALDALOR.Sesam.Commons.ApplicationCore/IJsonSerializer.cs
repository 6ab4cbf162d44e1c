using System;
using System.IO;

namespace GALDALOR.Sesam.Commons.ApplicationCore {
    /// <summary>
    /// Extended adds information about the instance's type to the output, so Deserialize can
    /// rebuild the runtime type.
    /// </summary>
    public enum JsonSerializationMode {
        Basic,
        Extended
    }

    public interface IJsonSerializer {
        /// <summary>
        /// Deserializes the object from the specified <see cref="Stream"/>.
        /// </summary>
        /// <typeparam name="T">The type of the object to be deserialized.</typeparam>
        /// <param name="stream">The object will be deserialized from the provided stream.</param>
        /// <returns>An object deserialized from the stream.</returns>
        T Deserialize<T> (Stream stream);

        /// <summary>
        /// Non-generic overload for when the target type is only known at run time.
        /// </summary>
        object Deserialize(Stream stream, Type targetType);

        /// <summary>
        /// Serializes the specified instance of an object into the specified stream.
        /// </summary>
        /// <param name="stream">The object will be serialized into the specified stream.</param>
        /// <param name="instance">The object to serialize to the stream.</param>
        /// <param name="mode">Apriori extended information about instance's type shall be written to the stream.</param>
        void Serialize (Stream stream, object instance, JsonSerializationMode mode = JsonSerializationMode.Basic);

        /// <summary>
        /// The read delegate also receives the target type, so one converter can handle derived
        /// types.
        /// </summary>
        void RegisterConverter<T> (Func<T, object> write, Func<Type, string, T> read);

        void RegisterConverter<T> (Func<T, object> write, Func<string, T> read);
    }
}
