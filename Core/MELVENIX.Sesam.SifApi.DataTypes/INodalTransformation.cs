/*
 * Builds nodal transformations from a raw record and exposes global-to-local and local-to-global
 * matrices taken from the Bntrcos base.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class NodalTransformationFactory
    {
        public static INodalTransformation Create(double[] data)
        {
            // Length equal to data[0] gives non-SIF parsing; any mismatch gives SIF parsing.
            var isSifData = data.Length == Convert.ToInt32(data[0]);
            return new NodalTransformation(data, !isSifData);
        }
    }

    [DebuggerDisplay("NodeNumber = {NodeNumber}   C11 = {C11}   C21 = {C21}   C31 = {C31}   C12 = {C12}   C22 = {C22}   C32 = {C33}   C13 = {C13}   C23 = {C23}   C33 = {C33}")]
    public class NodalTransformation : Bntrcos, INodalTransformation
    {
        public NodalTransformation(double[] data, bool isSifData) : base(data, isSifData)
        {
        }

        #region Implement INodalTransformation
        public int NodeNumber => Transno;
        /// <summary>
        /// Both matrices are built by base methods on every read. The second comes from the base's
        /// transposed getter.
        /// </summary>
        public double[] GlobalToLocalTransformation => GetTransformation();
        public double[] LocalToGlobalTransformation => GetTransposedTransformation();
        #endregion
    }
}
