/*
 * Describes an isotropic elastic material and builds it from a raw record through a factory.
 * ElasticMaterial leaves parsing to the Misosel base and maps its short field names to readable
 * properties. It also implements IElementMaterial, so the same object works wherever only a
 * material number and name are needed.
 */
namespace MELVENIX.Sesam.SifApi.DataTypes
{
    public interface IIsotropicMaterial
    {
        double ElasticityModule { get; }
        double ShearModulus { get; }
        double PoissonRatio { get; }
        double Density { get; }
        double DampingCoefficient { get; }
        double ThermalExpansionCoefficient { get; }
        int MaterialNumber { get; }
        string MaterialName { get; }
    }

    public static class ElasticMaterialFactory
    {
        /// <summary>
        /// isSifData has no default here, so every caller must choose how the base parses data.
        /// </summary>
        public static IIsotropicMaterial Create(double[] data, bool isSifData)
        {
            return new ElasticMaterial(data, isSifData);
        }
    }

    public class ElasticMaterial : Misosel, IIsotropicMaterial, IElementMaterial
    {
        public ElasticMaterial(double[] data, bool isSifData) : base(data, isSifData)
        {}

        #region Implement IIsotropicMaterial
        public double ElasticityModule => Young;
        public double ShearModulus => Shear;
        public double PoissonRatio => Poiss;
        public double Density => Rho;
        public double DampingCoefficient => Damp;
        public double ThermalExpansionCoefficient => Alpha;
        #endregion

        #region Implement IElementMaterial
        /// <summary>
        /// These two members satisfy both IIsotropicMaterial and IElementMaterial with one
        /// implementation each.
        /// </summary>
        public int MaterialNumber => Matno;
        public string MaterialName => Name;
        #endregion
    }
}
