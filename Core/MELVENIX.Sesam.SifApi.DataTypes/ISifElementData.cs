/*
 * Combines an element's definition record and its reference record into one object. The
 * constructor builds the definition first, because the reference record is parsed using the
 * element type and node count read from it. After that, every property forwards to one of the two
 * parts, so nothing is stored twice.
 */
using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class SifMetaElementDataFactory
    {
        public static ISifMetaElementData Create(double[] gelmnt1Data, double[] gelref1Data)
        {
            return new SifElementData(gelmnt1Data, gelref1Data);
        }
    }

    public class SifElementData : ISifMetaElementData
    {
        private readonly IElementDataDefinition _elementDataDefinition;
        private readonly IReferenceToElementData _referenceToElementData;
        /// <summary>
        /// Neither factory call passes isSifData, so both records always use the factories' default
        /// of false here.
        /// </summary>
        public SifElementData(double[] gelmnt1Data, double[] gelref1Data)
        {
            _elementDataDefinition = ElementDataDefinitionFactory.Create(gelmnt1Data);
            // ElementType and NumberOfNodes must come from the definition parsed from gelmnt1Data,
            // or gelref1Data would be read for the wrong element.
            _referenceToElementData = ReferenceToElementDataFactory.Create(_elementDataDefinition.ElementType, _elementDataDefinition.NumberOfNodes, gelref1Data);
        }

        #region Implement IElementDataDefinition
        public int ElementNumber => _elementDataDefinition.ElementNumber;
        public int ExternalElementNumber => _elementDataDefinition.ExternalElementNumber;
        public int ElementType => _elementDataDefinition.ElementType;
        public SesamFiniteElementType SesamFiniteElementType => _elementDataDefinition.SesamFiniteElementType;
        public int NumberOfNodes => _elementDataDefinition.NumberOfNodes;
        public int[] ElementNodes => _elementDataDefinition.ElementNodes;
        #endregion

        #region Implement IReferenceToElementData
        public int MaterialNumber => _referenceToElementData.MaterialNumber;
        /// <summary>
        /// Each list comes from ReferenceToElementData, which builds a new List on every read.
        /// Changes to a returned list never reach the record.
        /// </summary>
        public List<int> GeometryNumbers => _referenceToElementData.GeometryNumbers;
        public List<int> EccentricityNumbers => _referenceToElementData.EccentricityNumbers;
        public List<int> TransformationNumbers => _referenceToElementData.TransformationNumbers;
        #endregion
    }
}
