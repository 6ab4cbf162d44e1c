/*
 * Builds nodal eccentricity vectors from a raw record. Each object also carries a caller-set flag
 * marking a zero eccentricity that was created rather than read.
 */
using System;
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class NodalEccentricitiesFactory
    {
        public static INodalEccentricities Create(double[] data, bool createdZeroEccentricity = false)
        {
            // Same length test as the other nodal factories: length equal to data[0] means
            // isSifData false.
            var isSifData = data.Length == Convert.ToInt32(data[0]);
            return new NodalEccentricities(data, !isSifData, createdZeroEccentricity);
        }
    }

    [DebuggerDisplay("EccentricityNumber = {EccentricityNumber}   Xe = {Xe}   Ye = {Ye}   Ze = {Ze}")]
    public class NodalEccentricities : Geccen, INodalEccentricities
    {
        public NodalEccentricities(double[] data, bool isSifData, bool createdZeroEccentricity = false) : base(data, isSifData)
        {
            // Set after the base constructor has parsed the data. It only records the caller's
            // flag and does not change Ex, Ey or Ez.
            CreatedZeroEccentricity = createdZeroEccentricity;
        }

        #region Implement INodalEccentricities
        public int EccentricityNumber => Eccno;
        public bool CreatedZeroEccentricity { get; }
        public double Xe => Ex;
        public double Ye => Ey;
        public double Ze => Ez;
        #endregion
    }
}
