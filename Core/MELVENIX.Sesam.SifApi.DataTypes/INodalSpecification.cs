/*
 * Builds node specifications from a raw record, exposing internal and external node numbers, the
 * degree-of-freedom count and the freedom code from the Gnode base.
 */
using System;
using System.Diagnostics;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class NodalSpecificationFactory
    {
        public static INodalSpecification Create(double[] data)
        {
            // If length equals data[0], isSifData false reaches the base; any other length sends
            // true.
            var isSifData = data.Length == Convert.ToInt32(data[0]);
            return new NodalSpecification(data, !isSifData);
        }
    }

    [DebuggerDisplay("ExternalNodeNumber = {ExternalNodeNumber}   NodeNumber = {NodeNumber}   NumberOfDegreesOfFreedom = {NumberOfDegreesOfFreedom}   DegreesOfFreedom = {DegreesOfFreedom}")]
    public class NodalSpecification : Gnode, INodalSpecification
    {
        public NodalSpecification(double[] data, bool isSifData) : base(data, isSifData)
        {
        }

        #region Implement INodalSpecification
        public int NodeNumber => Nodeno;
        public int ExternalNodeNumber => Nodex;
        public int NumberOfDegreesOfFreedom => Ndof;
        /// <summary>
        /// Odof is cast straight to the enum. A value with no named member still converts without
        /// error and gives an unnamed enum value.
        /// </summary>
        public DegreesOfFreedomCode DegreesOfFreedom => (DegreesOfFreedomCode)Odof;
        #endregion
    }
}
