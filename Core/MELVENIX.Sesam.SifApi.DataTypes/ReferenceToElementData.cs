/*
 * Exposes an element reference record, parsed by the Gelref1 base for a given element type and
 * node count, as a material number and lists of geometry, eccentricity and transformation numbers.
 */
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [DebuggerDisplay("Nfield = {Nfield}   MaterialNumber = {MaterialNumber}")]
    public class ReferenceToElementData : Gelref1, IReferenceToElementData
    {
        public ReferenceToElementData(int elementType, int numberOfNodes, double[] data, bool isSifData) : base(elementType, numberOfNodes, data, isSifData)
        {
        }

        #region Implement IReferenceToElementData
        public int MaterialNumber => Matno;
        /// <summary>
        /// ToList runs on every read and returns a fresh copy, so keep the result instead of
        /// reading it repeatedly in a loop.
        /// </summary>
        public List<int> GeometryNumbers => Geono.ToList();
        public List<int> EccentricityNumbers => Eccno.ToList();
        public List<int> TransformationNumbers => Transno.ToList();
        #endregion
    }
}
