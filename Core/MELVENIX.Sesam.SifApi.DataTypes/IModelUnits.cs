/*
 * Creates unit-conversion records and exposes the Units base's length, force and
 * temperature-difference factors under IModelUnits names. A record can be made from an id alone or
 * from a raw record array.
 */
using System.Diagnostics;

namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public static class ModelUnitsFactory
    {
        /// <summary>
        /// The two overloads differ only in which Units constructor runs. The factors then come
        /// from whatever that constructor sets.
        /// </summary>
        public static IModelUnits Create(int id)
        {
            return new ModelUnits(id);
        }

        public static IModelUnits Create(double[] data)
        {
            return new ModelUnits(data);
        }
    }

    [DebuggerDisplay("Id = {Id}   LengthConversionFactor = {LengthConversionFactor}   ForceConversionFactor = {ForceConversionFactor}   TemperatureDifferenceConversionFactor = {TemperatureDifferenceConversionFactor}")]    
    public class ModelUnits : Units, IModelUnits
    {
        public ModelUnits(int id) : base(id)
        {
        }

        public ModelUnits(double[] data) : base(data)
        {
        }

        #region Implement IModelUnits
        /// <summary>
        /// Each factor is read from the base on every access. Nothing is cached here.
        /// </summary>
        public double LengthConversionFactor => Lenfac;
        public double ForceConversionFactor => Forfac;
        public double TemperatureDifferenceConversionFactor => Tempfac;
        #endregion
    }
}
