/*
 * Builds beam orientation vectors from a raw record and exposes the Gunivec base fields as an
 * orientation number and x, y, z components.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class NodalBeamOrientationFactory
    {
        public static INodalBeamOrientation Create(double[] data)
        {
            // The flag passed on is the negation of this check. For example, a 5-element array
            // starting with 5.0 is parsed with isSifData false, while one starting with 4.0 is
            // parsed with it true.
            var isSifData = data.Length == Convert.ToInt32(data[0]);
            return new NodalBeamOrientation(data, !isSifData);
        }
    }

    [DebuggerDisplay("BeamOrientationNumber = {BeamOrientationNumber}   Xu = {Xu}   Yu = {Yu}   Zu = {Zu}")]
    public class NodalBeamOrientation : Gunivec, INodalBeamOrientation
    {
        public NodalBeamOrientation(double[] data, bool isSifData) : base(data, isSifData)
        {}

        #region Implement INodalBeamOrientation
        public int BeamOrientationNumber => Transno;
        public double Xu => UniX;
        public double Yu => UniY;
        public double Zu => UniZ;
        #endregion
    }
}
