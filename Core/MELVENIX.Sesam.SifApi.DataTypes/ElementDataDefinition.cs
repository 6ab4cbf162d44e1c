/*
 * Wraps an element definition record, which the Gelmnt1 base parses from a double array, and
 * exposes its fields under the IElementDataDefinition property names.
 */
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [DebuggerDisplay("Nfield = {Nfield}   ExternalElementNumber = {ExternalElementNumber}   ElementNumber = {ElementNumber}   ElementType = {ElementType}   SesamFiniteElementType = {SesamFiniteElementType}   NumberOfNodes = {NumberOfNodes}   Eltyad = {Eltyad}   ModelNode = {ModelNode}   AddedMass = {AddedMass}")]
    public class ElementDataDefinition : Gelmnt1, IElementDataDefinition
    {
        /// <summary>
        /// Passes the array and the isSifData flag unchanged to the Gelmnt1 base, which does all
        /// the parsing. This class adds no state of its own.
        /// </summary>
        public ElementDataDefinition(double[] data, bool isSifData) : base(data, isSifData)
        {
        }

        #region Implement IElementDataDefinition
        public int ElementNumber => Elno;
        public int ExternalElementNumber => Elnox;
        public int ElementType => Eltyp;
        public int[] ElementNodes => Nodin;
        #endregion
    }
}
