/*
 * Contract for reading and writing concepts as XML or JSON streams, one at a time or in groups,
 * along with registering concept types from assemblies or from a list.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace GALDALOR.Sesam.Commons.ConceptCore;

/// <summary>
/// Defines the interface required by all concept serialization services.
/// </summary>
public interface ISerializationService
{
    IConcept Deserialize(Stream stream, SerializationFormat format);
    IEnumerable<IConcept> DeserializeMultiple(Stream stream, SerializationFormat format);
    IEnumerable<IConcept> DeserializeAny(Stream stream, SerializationFormat format);

    void Serialize(IConcept instance, Stream stream, SerializationFormat format);
    void SerializeMultiple(IEnumerable<IConcept> instances, Stream stream, SerializationFormat format);

    void RegisterConceptTypes(Assembly assembly, Type[] excludedTypes = null);
    /// <summary>
    /// Because of params, types can be passed one by one or as an array.
    /// </summary>
    void RegisterTypes(params Type[] types);
}
