/*
 * Builds nodal coordinates from a raw record and exposes the Gcoord base fields as a node number
 * and X, Y, Z.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class NodalCoordinatesFactory
    {
        public static INodalCoordinates Create(double[] data)
        {
            // Length equal to the count in data[0] selects the non-SIF parse, and any mismatch
            // selects the SIF parse. For example, 5 values starting with 5.0 give isSifData false.
            var isSifData = data.Length == Convert.ToInt32(data[0]);
            return new NodalCoordinates(data, !isSifData);
        }
    }

    [DebuggerDisplay("NodeNumber = {NodeNumber}   X = {X}   Y = {Y}   Z = {Z}")]
    public class NodalCoordinates : Gcoord, INodalCoordinates
    {
        public NodalCoordinates(double[] data, bool isSifData) : base(data, isSifData)
        {}

        #region Implement INodalCoordinates
        public int NodeNumber => Nodeno;
        public double X => Xcoord;
        public double Y => Ycoord;
        public double Z => Zcoord;
        #endregion
    }
}
