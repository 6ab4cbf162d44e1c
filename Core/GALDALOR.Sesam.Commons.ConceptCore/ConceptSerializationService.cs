/*
 * Supplies the concrete serializers, wrappers and JSON readers that SerializationServiceBase
 * needs, with the element type fixed to Concept for single items and collections alike. Both XML
 * serializers are built on first request from the base class's KnownTypes and namespace and then
 * reused, so types registered after that are not seen by them. For collections, XML goes through
 * ConceptCollectionWrapper and JSON through a plain list.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore;

public class ConceptSerializationService : SerializationServiceBase
{
   /// <summary>
   /// The field is built on first use and reused by later calls.
   /// </summary>
   private XmlSerializer xmlSerializer;

   /// <summary>
   /// Built lazily like xmlSerializer and kept for the life of the instance.
   /// </summary>
   private XmlSerializer xmlCollectionSerializer;

   public ConceptSerializationService(IJsonSerializer jsonSerializer,
                                      IObjectFactory objectFactory)
      : base(jsonSerializer, objectFactory)
   {
   }

   protected override XmlSerializer GetXmlSerializer()
   {
      // The root attribute is created on every call but only used by the call that first builds
      // the serializer.
      var xmlRoot = new XmlRootAttribute("Concept");
      // The XmlSerializer is built once with overrides and extra types and then kept, since the
      // runtime does not cache serializers built this way.
      xmlSerializer ??= new XmlSerializer(typeof(Concept),
                                        new XmlAttributeOverrides(),
                                        KnownTypes.ToArray(),
                                        xmlRoot,
                                        XmlNamespace);
      return xmlSerializer;
   }

   protected override XmlSerializer GetXmlCollectionSerializer()
   {
      // A null root leaves the root element name to the wrapper type itself.
      return xmlCollectionSerializer ??= new XmlSerializer(typeof(ConceptCollectionWrapper<Concept>),
                               new XmlAttributeOverrides(),
                               KnownTypes.ToArray(),
                               null,
                               XmlNamespace);
   }

   protected override object GetXmlCollectionWrapper(IList<IConcept> concepts)
   {
      // OfType drops every entry that is not a Concept instance, nulls included, so such entries
      // are left out of the written XML.
      return new ConceptCollectionWrapper<Concept>(concepts.OfType<Concept>());
   }

   protected override object DeserializeJson(System.IO.Stream stream)
   {
      // A single JSON value is always read as a Concept.
      return JsonSerializer.Deserialize(stream, typeof(Concept));
   }

   protected override List<IConcept> DeserializeJsonCollection(System.IO.Stream stream)
   {
      var deserializedObject = JsonSerializer.Deserialize(stream, typeof(List<Concept>)) as IEnumerable<IConcept>;
      // A null result, or one that is not a sequence of IConcept, gives an empty list.
      return deserializedObject?.ToList() ?? new List<IConcept>();
   }

   protected override List<IConcept> DeserializeXmlCollection(System.IO.Stream stream)
   {
      var collectionSerializer = GetXmlCollectionSerializer();
      // Setting XmlResolver to null stops the reader from resolving external resources; the cast
      // throws if the root is not the wrapper type.
      var wrapper = (ConceptCollectionWrapper<Concept>)collectionSerializer.Deserialize(new XmlTextReader(stream) { XmlResolver = null });

      var result =
         wrapper?.Concepts?.Where(c => c is not null).Cast<IConcept>().ToList();

      return result ?? new List<IConcept>();
   }
}
