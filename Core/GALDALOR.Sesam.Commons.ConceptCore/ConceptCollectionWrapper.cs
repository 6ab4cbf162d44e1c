/*
 * Wraps concepts so XmlSerializer writes them under a ConceptCollection root, inside a Concepts
 * array, one Concept element each.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    [XmlRoot("ConceptCollection")]
    public class ConceptCollectionWrapper<T> where T : IConcept
    {
        public ConceptCollectionWrapper()
        {
            Concepts = new List<T>();
        }

        public ConceptCollectionWrapper(IEnumerable<T> concepts)
        {
            // ToList copies the sequence, so later changes to it don't reach Concepts.
            Concepts = concepts.ToList();
        }

        [XmlArray("Concepts")]
        [XmlArrayItem("Concept")]
        public List<T> Concepts { get; set; }
    }
}
