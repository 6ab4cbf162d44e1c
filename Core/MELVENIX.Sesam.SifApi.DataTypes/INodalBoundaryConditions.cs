/*
 * Builds nodal boundary conditions and works out the parse mode from the array itself. It exposes
 * the node number, the degree-of-freedom count and the per-freedom codes held in the Bnbcd base.
 */
using System;
using System.Diagnostics;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class NodalBoundaryConditionsFactory
    {
        public static INodalBoundaryConditions Create(double[] data)
        {
            // If the length equals data[0], the base gets isSifData false. Any other length gives
            // true.
            var isSifData = data.Length == Convert.ToInt32(data[0]);
            return new NodalBoundaryConditions(data, !isSifData);
        }
    }

    [DebuggerDisplay("NodeNumber = {NodeNumber}   NumberOfDegreesOfFreedom = {NumberOfDegreesOfFreedom}")]
    public class NodalBoundaryConditions : Bnbcd, INodalBoundaryConditions
    {
        public NodalBoundaryConditions(double[] data, bool isSifData) : base(data, isSifData)
        {
        }

        #region Implement INodalBoundaryConditions
        public int NodeNumber => Nodeno;
        public int NumberOfDegreesOfFreedom => Ndof;
        /// <summary>
        /// Returns the base Fix array as it stands.
        /// </summary>
        public BoundaryConditionCodes[] BoundaryConditionCodes => Fix;
        #endregion
    }
}
