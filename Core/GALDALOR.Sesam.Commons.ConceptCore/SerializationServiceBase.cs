/*
 * Converts concepts to and from XML or JSON streams, for a single concept or a collection, and
 * leaves the actual XML serializers, collection wrapper and JSON readers to derived classes. Types
 * passed to RegisterTypes are added to KnownTypes, and each one carrying SerializeAsTypeAttribute
 * also adds an element-name mapping. That mapping rewrites the XML text as plain text both when
 * writing and before reading. Every deserialization path ends in post-processing, which calls
 * OnDeserialized and then injects extension properties into the concept and, recursively, its
 * children. DeserializeAny peeks at the start of the stream to choose between one concept and a
 * collection, and turns any failure into null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Serialization;
using OBBEBEX.Sigma.ConceptCore.ConceptModel;
using OBBEBEX.Sigma.ModelCore;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public abstract class SerializationServiceBase : ISerializationService
{
   /// <summary>
   /// Exposed to derived classes, which use it for their JSON reads; the JSON writes in this class
   /// use it directly.
   /// </summary>
   protected readonly IJsonSerializer JsonSerializer;
   private readonly IExtensionContainerProvider extensionContainerProvider;
   /// <summary>
   /// Holds no duplicates, because RegisterTypes checks Contains before adding.
   /// </summary>
   private readonly List<Type> knownTypes;
   /// <summary>
   /// Maps a registered type's short Name to its target type's Name; while it is empty, no XML text
   /// is rewritten in either direction.
   /// </summary>
   private readonly Dictionary<string, string> typeNameMappings;

   // Cache the root element name for collection detection
   private static readonly string
      CollectionWrapperRootElementName = GetCollectionWrapperRootElementName();

   /// <summary>
   /// The extension container provider may be null; injection then skips the containers but still
   /// walks the children.
   /// </summary>
   protected SerializationServiceBase(IJsonSerializer jsonSerializer,
                                      IExtensionContainerProvider extensionContainerProvider)
   {
      JsonSerializer = jsonSerializer;
      this.extensionContainerProvider = extensionContainerProvider;

      knownTypes = new List<Type>();
      typeNameMappings = new Dictionary<string, string>();

      XmlNamespace = "http://www.vendor.example/software/2012/Sesam/Workspace";
   }

   /// <summary>
   /// The shown derived class builds its XML serializers once from this list, so registration has
   /// to come before the first XML serialize or deserialize.
   /// </summary>
   protected List<Type> KnownTypes
   {
      get { return knownTypes; }
   }

   protected string XmlNamespace { get; set; }

   /// <summary>
   /// Deserializes a concept from a stream.
   /// </summary>
   /// <param name="stream"></param>
   /// <param name="format"></param>
   /// <returns></returns>
   public IConcept Deserialize(Stream stream,
                               SerializationFormat format)
   {
      // On the XML path the whole stream is read into text, the name mappings are applied, and the
      // parse runs on that copy. XML errors surface unwrapped, while JSON errors are wrapped in
      // InvalidOperationException.
      IConcept concept;

      switch (format)
      {
         case SerializationFormat.XML:
            // ApplyTypeNameMappings leaves the caller's stream open; only the transformed copy is
            // disposed here.
            using (var transformedStream = TransformXmlTypeNames(stream))
            {
               // The cast throws if the XML root does not produce an IConcept.
               concept = (IConcept)GetXmlSerializer()
                                  .Deserialize(
                                     new XmlTextReader(transformedStream) { XmlResolver = null });
            }
            break;

         case SerializationFormat.JSON:
            try
            {
               // A JSON result that is not an IConcept becomes null, and post-processing then
               // skips it.
               concept = DeserializeJson(stream) as IConcept;
            }

            catch (Exception ex)
            {
               throw new InvalidOperationException("JSON deserialization error:",
                                                   ex);
            }

            break;

         default:
            throw new NotImplementedException();
      }

      PostProcessDeserializedConcept(concept);
      return concept;
   }

   /// <summary>
   /// Deserializes multiple concepts from a stream containing a collection.
   /// </summary>
   /// <param name="stream">Stream containing serialized concepts collection</param>
   /// <param name="format">Serialization format (XML or JSON)</param>
   /// <returns>Enumerable of deserialized concepts</returns>
   public IEnumerable<IConcept> DeserializeMultiple(Stream stream,
                                                    SerializationFormat format)
   {
      // Name mappings are applied only to XML; JSON collections are read as they stand.
      List<IConcept> collection;

      switch (format)
      {
         case SerializationFormat.XML:
            collection = DeserializeXmlCollectionWithTransform(stream);
            break;

         case SerializationFormat.JSON:
            collection = DeserializeJsonCollection(stream);
            break;

         default:
            throw new NotImplementedException($"Format {format} is not supported.");
      }

      // The result is an array of the processed concepts, or an empty array when the derived
      // reader returned null.
      return PostProcessConcepts(collection);
   }

   private List<IConcept> DeserializeXmlCollectionWithTransform(Stream stream)
   {
      using (var transformedStream = TransformXmlTypeNames(stream))
      {
         return DeserializeXmlCollection(transformedStream);
      }
   }

   /// <summary>
   /// Deserializes either a single concept or a collection of concepts from a stream.
   /// Returns null if the stream is empty or cannot be deserialized.
   /// </summary>
   /// <param name="stream"></param>
   /// <param name="format"></param>
   /// <returns></returns>
   public IEnumerable<IConcept> DeserializeAny(Stream stream,
                                               SerializationFormat format)
   {
      // Length, and Position in the detection helpers, are used, so the stream must be seekable;
      // Length is read before the try, so an exception from it is not turned into null.
      if (stream == null || stream.Length == 0)
      {
         return null;
      }

      try
      {
         IEnumerable<IConcept> concepts;

         switch (format)
         {
            case SerializationFormat.XML:
               concepts = DeserializeAnyXml(stream);
               break;

            case SerializationFormat.JSON:
               concepts = DeserializeAnyJson(stream);
               break;

            default:
               throw new NotImplementedException($"Format {format} is not supported.");
         }

         return concepts;
      }
      catch (Exception)
      {
         return null;
      }
   }

   /// <summary>
   /// Serializes the given concept onto the stream, using the specified serialization format.
   /// </summary>
   /// <param name="instance"></param>
   /// <param name="stream"></param>
   /// <param name="format"></param>
   public void Serialize(IConcept instance,
                         Stream stream,
                         SerializationFormat format)
   {
      switch (format)
      {
         case SerializationFormat.XML:
            // XML output passes through the name mappings, while the JSON branch below writes
            // without them.
            SerializeXmlWithTransform(instance, stream);
            break;

         case SerializationFormat.JSON:
            JsonSerializer.Serialize(stream,
                                     instance,
                                     JsonSerializationMode.Basic);
            break;

         default:
            throw new NotImplementedException();
      }
   }

   /// <summary>
   /// Serializes a collection of concepts to a stream.
   /// </summary>
   /// <param name="instances">Concepts to serialize</param>
   /// <param name="stream">Target stream</param>
   /// <param name="format">Serialization format (XML or JSON)</param>
   public void SerializeMultiple(IEnumerable<IConcept> instances,
                                 Stream stream,
                                 SerializationFormat format)
   {
      // The sequence is materialized once so it is not enumerated twice; null and empty input both
      // throw ArgumentException.
      var list = instances?.ToList();
      if (list == null || list.Count == 0)
      {
         throw new ArgumentException("Cannot serialize empty collection of concepts.",
                                     nameof(instances));
      }

      switch (format)
      {
         case SerializationFormat.XML:
            SerializeXmlCollectionWithTransform(list, stream);
            break;

         case SerializationFormat.JSON:
            JsonSerializer.Serialize(stream,
                                     list,
                                     JsonSerializationMode.Basic);
            break;

         default:
            throw new NotImplementedException();
      }
   }

   private void SerializeXmlWithTransform(IConcept instance,
                                          Stream stream)
   {
      // The serializer call is deferred into a lambda so that it can write either to the target or
      // to a temporary buffer, depending on the mappings.
      SerializeAndTransformXml(tempStream =>
                               {
                                  var serializer = GetXmlSerializer();
                                  serializer.Serialize(tempStream, instance);
                               },
                               stream);
   }

   private void SerializeXmlCollectionWithTransform(IList<IConcept> concepts,
                                                    Stream stream)
   {
      SerializeAndTransformXml(tempStream =>
                               {
                                  var collectionSerializer = GetXmlCollectionSerializer();
                                  var wrapper = GetXmlCollectionWrapper(concepts);
                                  collectionSerializer.Serialize(tempStream, wrapper);
                               },
                               stream);
   }

   private void SerializeAndTransformXml(Action<Stream> serializeAction,
                                         Stream targetStream)
   {
      // With no mappings the serializer writes straight to the target; otherwise the output is
      // buffered, rewritten as text and then encoded back to UTF-8.
      if (typeNameMappings.Count == 0)
      {
         // No transformation needed - direct serialization
         serializeAction(targetStream);
      }
      else
      {
         // Serialize to temporary stream
         using (var tempStream = new MemoryStream())
         {
            serializeAction(tempStream);

            // Transform and write to target
            tempStream.Position = 0;
            var transformedXml = ApplyTypeNameMappings(tempStream);
            // Encoding.UTF8.GetBytes writes no byte order mark, so the target receives only the
            // rewritten text.
            var bytes = System.Text.Encoding.UTF8.GetBytes(transformedXml);
            targetStream.Write(bytes, 0, bytes.Length);
         }
      }
   }

   public void RegisterConceptTypes(Assembly assembly,
                                    Type[] excludedTypes = null)
   {
      // Keeps concrete public types that implement IConcept and are neither marked with
      // DisableConceptAttribute nor excluded. Nested types fail the IsPublic test even when they
      // are declared public.
      RegisterTypes(assembly.GetTypes()
                            .Where(t =>
                                      !t.IsAbstract &&
                                      t.IsPublic &&
                                      typeof(IConcept).IsAssignableFrom(t) &&
                                      t.GetCustomAttribute<DisableConceptAttribute>() ==
                                         null &&
                                      (excludedTypes == null ||
                                       !excludedTypes.Contains(t))));
   }

   public void RegisterTypes(params Type[] types)
   {
      // The cast selects the IEnumerable overload, so this call does not recurse into itself.
      RegisterTypes((IEnumerable<Type>)types);
   }

   public void RegisterTypes(IEnumerable<Type> types)
   {
      foreach (var type in types)
      {
         // There is no IConcept check on this path, so a direct call can register any public
         // concrete class; a type already present is skipped.
         if (IsValidConceptType(type) && !knownTypes.Contains(type))
         {
            RegisterTypeWithMapping(type);
         }
      }
   }

   private static bool IsValidConceptType(Type type)
   {
      // IsNotPublic is false for nested public types, so those pass here even though
      // RegisterConceptTypes filters them out.
      return !type.IsInterface &&
             !type.IsAbstract &&
             !type.IsNotPublic;
   }

   private void RegisterTypeWithMapping(Type type)
   {
      var serializeAttr = type.GetCustomAttribute<SerializeAsTypeAttribute>();
      if (serializeAttr != null)
      {
         // Keys are short type names, so two registered types with the same Name share one entry
         // and the later registration wins. For example, a type named Special marked to serialize
         // as Concept maps "Special" to "Concept".
         typeNameMappings[type.Name] = serializeAttr.TargetType.Name;
      }

      knownTypes.Add(type);
   }

   private MemoryStream TransformXmlTypeNames(Stream stream)
   {
      var result = ApplyTypeNameMappings(stream);
      // The whole stream is held in memory as text and as bytes, and the new stream starts at
      // position 0 for the parser.
      return new MemoryStream(System.Text.Encoding.UTF8.GetBytes(result)) { Position = 0 };
   }

   private string ApplyTypeNameMappings(Stream stream)
   {
      // Encoding detection is on and the stream is left open, so the caller keeps ownership;
      // reading begins at the stream's current position.
      using (var reader = new StreamReader(stream,
                                           System.Text.Encoding.UTF8,
                                           true,
                                           4096,
                                           true))
      {
         var xml = reader.ReadToEnd();

         foreach (var mapping in typeNameMappings)
         {
            // Three tag shapes are rewritten: a bare opening tag, an opening tag followed by
            // attributes, and a closing tag. For example, with the mapping "Special" to "Concept",
            // "<Special id=" becomes "<Concept id=".
            xml = xml.Replace($"<{mapping.Key}>", $"<{mapping.Value}>");
            xml = xml.Replace($"<{mapping.Key} ", $"<{mapping.Value} ");
            xml = xml.Replace($"</{mapping.Key}>", $"</{mapping.Value}>");
         }

         // Also handle xsi:type attributes
         foreach (var mapping in typeNameMappings)
         {
            // Runs after all element names are rewritten and only touches xsi:type values that
            // exactly equal a mapped key.
            xml = xml.Replace($"xsi:type=\"{mapping.Key}\"",
                              $"xsi:type=\"{mapping.Value}\"");
         }

         return xml;
      }
   }

   /// <summary>
   /// Derived classes supply the single-concept serializer; Deserialize casts its result to
   /// IConcept.
   /// </summary>
   protected abstract XmlSerializer GetXmlSerializer();

   protected abstract XmlSerializer GetXmlCollectionSerializer();

   protected abstract object GetXmlCollectionWrapper(IList<IConcept> concepts);

   protected abstract object DeserializeJson(Stream stream);

   protected abstract List<IConcept> DeserializeJsonCollection(Stream stream);

   /// <summary>
   /// Receives a stream that has already been rewritten by the name mappings and is positioned at
   /// 0.
   /// </summary>
   protected abstract List<IConcept> DeserializeXmlCollection(Stream stream);

   private static void InjectMissingConceptProperties(
      IExtensionContainerProvider extensionProvider,
      IConcept concept)
   {
      if (concept == null)
      {
         return;
      }

      // A null provider or null container skips injection for this concept, but its children are
      // still visited.
      var container = extensionProvider?.GetExtensionContainer(concept.GetType());
      if (container != null) // Base Concepts doesn't have a container.
      {
         container.InjectProperties(concept);
      }

      // Only children that are IConcept are visited, each one recursively through the same method.
      foreach (var child in concept.GetChildren().OfType<IConcept>())
      {
         InjectMissingConceptProperties(extensionProvider, child);
      }
   }

   private IEnumerable<IConcept> DeserializeAnyXml(Stream stream)
   {
      // Detection restores the stream position, so the chosen path reads from the same starting
      // point.
      bool isCollection = DetectXmlCollection(stream);

      if (isCollection)
      {
         // DeserializeMultiple and Deserialize each post-process their own results, so nothing
         // here runs post-processing twice.
         return DeserializeMultiple(stream, SerializationFormat.XML);
      }
      else
      {
         IConcept concept = Deserialize(stream, SerializationFormat.XML);
         // A single concept is returned as a one-element array; a null concept gives null, not an
         // empty sequence.
         return concept != null ? new[] { concept } : null;
      }
   }

   private IEnumerable<IConcept> DeserializeAnyJson(Stream stream)
   {
      bool isCollection = DetectJsonCollection(stream);

      if (isCollection)
      {
         return DeserializeMultiple(stream, SerializationFormat.JSON);
      }
      else
      {
         IConcept concept = Deserialize(stream, SerializationFormat.JSON);
         return concept != null ? new[] { concept } : null;
      }
   }

   private static bool DetectJsonCollection(Stream stream)
   {
      var originalPosition = stream.Position;
      try
      {
         // The reader buffers ahead of the characters it returns, so the finally block resets
         // Position to undo all of its reading.
         using (var reader = new StreamReader(stream,
                                              System.Text.Encoding.UTF8,
                                              true,
                                              256,
                                              true))
         {
            char[] buffer = new char[100];
            int read = reader.Read(buffer, 0, buffer.Length);

            for (int i = 0; i < read; i++)
            {
               if (!char.IsWhiteSpace(buffer[i]))
               {
                  // The first non-whitespace character decides: "  [ {" is a collection, while "{"
                  // is a single concept. If the first 100 characters are all whitespace, the
                  // stream is treated as a single concept.
                  return buffer[i] == '[';
               }
            }

            return false;
         }
      }
      finally
      {
         stream.Position = originalPosition;
      }
   }

   private static bool DetectXmlCollection(Stream stream)
   {
      var originalPosition = stream.Position;
      try
      {
         using (var reader = new StreamReader(stream,
                                              System.Text.Encoding.UTF8,
                                              true,
                                              512,
                                              true))
         {
            // Read enough to see the root element
            char[] buffer = new char[500];
            // Only the first 500 characters are searched, and the wrapper name may match anywhere
            // in them. A root element that starts later than that is treated as a single concept.
            int read = reader.Read(buffer, 0, buffer.Length);
            string content = new string(buffer, 0, read);

            // Check for the wrapper root element name
            return content.Contains($"<{CollectionWrapperRootElementName}");
         }
      }
      finally
      {
         stream.Position = originalPosition;
      }
   }

   private static string GetCollectionWrapperRootElementName()
   {
      var wrapperType = typeof(ConceptCollectionWrapper<>);
      var rootAttr = Attribute.GetCustomAttribute(wrapperType,
                                                  typeof(XmlRootAttribute)) as
                        XmlRootAttribute;
      // Without an XmlRoot attribute, the fallback is the open generic type's Name, which carries
      // the arity suffix, e.g. "ConceptCollectionWrapper`1".
      return rootAttr?.ElementName ?? wrapperType.Name;
   }

   private void PostProcessDeserializedConcept(IConcept concept)
   {
      if (concept == null)
      {
         return;
      }

      // OnDeserialized runs before the extension properties are injected.
      concept.OnDeserialized();
      InjectMissingConceptProperties(extensionContainerProvider, concept);
   }

   private IEnumerable<IConcept> PostProcessConcepts(IEnumerable<IConcept> concepts)
   {
      if (concepts == null)
      {
         return Array.Empty<IConcept>();
      }

      // Materializing into an array lets post-processing and the returned sequence share the same
      // instances; a List is copied into a new array.
      var conceptArray = concepts as IConcept[] ?? concepts.ToArray();
      foreach (var concept in conceptArray)
      {
         PostProcessDeserializedConcept(concept);
      }

      return conceptArray;
   }
}
