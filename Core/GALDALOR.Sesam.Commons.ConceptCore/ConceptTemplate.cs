using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Serialization;
using GALDALOR.Sesam.Commons.ApplicationCore;

namespace GALDALOR.Sesam.Commons.ConceptCore
{
    /// <summary>
    /// This template is used to store concepts as XMLs, then the concepts can be re-generated using XMLs in this class.
    /// </summary>
    [XmlInclude(typeof(DataSourceReferencer))]
    [XmlInclude(typeof(PlottableDataSourceReferencer))]
    public class ConceptTemplate : IConceptTemplate
    {
        /// <summary>
        /// Backing field for Children, created on first read so an instance never exposes a null
        /// list.
        /// </summary>
        private List<ConceptTemplate> children;

        /// <summary>
        /// Gets or sets theReferencer which is used to reference XYPlotData from another concept.
        /// </summary>
        [DataMember]
        public DataSourceReferencer DataSourceReferencer { get; set; }

        /// <summary>
        /// Gets or sets theReferencer which is used to reference XYPlotData from another concept.
        /// </summary>
        public PlottableDataSourceReferencer PlottableDataSourceReferencer { get; set; }

        /// <summary>
        /// Gets theList of the sub concepts of this concept.
        /// </summary>
        public List<ConceptTemplate> Children => children ??= [];

        /// <summary>
        /// Gets or sets theName of the concept type, typically the full class name including namespace.
        /// </summary>
        public string ConceptTypeName { get; set; }

        /// <summary>
        /// Gets or sets theValue of the inner text of the cdata.
        /// </summary>
        [XmlIgnore]
        public string ConceptXml
        {
            // Returns null until ConceptXml or ConceptData has been set; an empty CDATA section
            // gives an empty string.
            get => ConceptData != null ? ConceptData.InnerText : null;
            set
            {
                // The first write creates a CDATA section; later writes reuse it, so ConceptData
                // keeps its identity.
                if (ConceptData == null)
                {
                    // A throwaway document only serves as the factory for the section; the section
                    // keeps it as its owner document.
                    var document = new XmlDocument();
                    // Wrapping the XML in CDATA lets the serializer write it as text instead of
                    // escaping every angle bracket.
                    ConceptData = document.CreateCDataSection(value);
                }
                else
                    ConceptData.InnerText = value;
            }
        }

        /// <summary>
        /// Gets or sets theCDATA data of XML string.
        /// </summary>
        public XmlCDataSection ConceptData { get; set; }
    }
}
