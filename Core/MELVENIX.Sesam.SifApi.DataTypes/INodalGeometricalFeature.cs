/*
 * Builds plate thickness and beam section records from raw arrays. Both factories work out the
 * parse mode from the array length, and both types share INodalGeometry so they can be looked up
 * by geometry number together.
 */
using System;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class NodalThicknessFactory
    {
        public static INodalThickness Create(double[] data)
        {
            // If length equals data[0], the record is parsed as non-SIF data; any other length is
            // parsed as SIF.
            var isSifData = data.Length == Convert.ToInt32(data[0]);
            return new NodalThickness(data, !isSifData);
        }
    }

    public static class NodalSectionFactory
    {
        public static INodalSection Create(double[] data)
        {
            var isSifData = data.Length == Convert.ToInt32(data[0]);
            return new NodalSection(data, !isSifData);
        }
    }

    public class NodalThickness : Gelth, INodalThickness, INodalGeometry
    {
        public NodalThickness(double[] data, bool isSifData) : base(data, isSifData)
        {
        }

        #region Implement INodalThickness
        public int GeometryNumber => Geono;
        public double Thickness => Th;
        #endregion
    }

    public class NodalSection : Gbeamg, INodalSection, INodalGeometry
    {
        /// <summary>
        /// Unlike NodalThickness, this constructor passes nothing to its base. Gbeamg's
        /// parameterless constructor runs first, and then this code itself picks InitializeSif or
        /// Initialize.
        /// </summary>
        public NodalSection(double[] data, bool isSifData)
        {
            if (isSifData)
            {
                InitializeSif(data);
            }
            else
            {
                Initialize(data);
            }
        }

        #region Implement INodalSection
        public int GeometryNumber => Geono;
        /// <summary>
        /// Returns the general section properties that the Gbeamg base filled in during
        /// initialization.
        /// </summary>
        public SectionGeneralProperties SectionProperties => SecGenProp;
        #endregion
    }
}
