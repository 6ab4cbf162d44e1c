/*
 * Exposes result-point coordinate data through IElementResultPointCoordinates. The Rdielcor base
 * parses it from a double array together with the element type and dimension.
 */
using System;
using System.Diagnostics;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    [Serializable]
    [DebuggerDisplay("Nfield = {Nfield}   Icoref = {Icoref}   Igrid = {Igrid}   Ieltyp = {Ieltyp}   Ijkdim = {Ijkdim}   Nok = {Nok}   Noj = {Noj}   Noi = {Noi}   Nlay = {Nlay}")]
    public class ElementResultPointCoordinates : Rdielcor, IElementResultPointCoordinates
    {
        /// <summary>
        /// ieltyp and ijkdim are given separately from data. ElementResultPointData takes them from
        /// the matching result-point definition.
        /// </summary>
        public ElementResultPointCoordinates(double[] data, SesamFiniteElementType ieltyp, int ijkdim) : base(data, ieltyp, ijkdim)
        {
        }

        #region Implement IElementResultPointCoordinates
        public int ExtrapolationMatrixOrder => TexOrder;
        /// <summary>
        /// Each matrix property calls a base method on every read. Keep the returned array rather
        /// than reading the property inside a loop.
        /// </summary>
        public double[] ExtrapolationMatrixToCornerNodes => Tex();
        public double[] ExtrapolationMatrixToMidSideNodes => TexMidSide();
        public double[] ExtrapolationMatrixToSurface => TexMex();
        public double[] InterpolationMatrixToCentroid => TIntCentroid();
        #endregion
    }
}
