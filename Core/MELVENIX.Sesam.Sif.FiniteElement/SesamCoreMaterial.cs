using System;
using System.Globalization;
using MELVENIX.Sesam.SifApi.Core;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;
using MELVENIX.Sesam.SifApi.DataTypes;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.Sif.FiniteElement.Base;

namespace MELVENIX.Sesam.Sif.FiniteElement
{
    /// <summary>
    /// Defines material for Sesam core version
    /// </summary>
    public class SesamCoreMaterial<TU> : ISesamCoreMaterial
    {
        #region Constructor

        /// <summary>
        /// Constructor that converts the Sif material data to material matrix
        /// </summary>
        /// <param name="elementType"></param>
        /// <param name="data"></param>
        /// <param name="isSifData"> Indicates if indata is a SIF-format </param>
        public SesamCoreMaterial(SesamFiniteElementType elementType, double[] data, bool isSifData)
        {
            _elementType = elementType;

            
            // Only the isotropic material type is built; any other TU fails here, so the factory
            // cannot produce a material for other types.
            if (typeof(TU) == typeof(IIsotropicMaterial))
            {
            IIsotropicMaterial isotropic =  ElasticMaterialFactory.Create(data, isSifData);
            // The plane-stress matrix is built from the parsed material, so the raw data must hold
            // an isotropic elastic definition in the layout that ElasticMaterialFactory expects.
            double[] mtx = ElasticityMatrix.IsotropicPlaneStress(isotropic as ISifElasticMaterial);
          _materialMatrix = new Matrix(isotropic.MaterialNumber, mtx, true);
          Data = data;
        }
            else
            {
                // FullName can be null for some generic parameter types, so the message falls back
                // to a text with no type name.
                var typeName = typeof(TU).FullName;
                if (typeName != null)
                    throw new NotImplementedException("SesamCoreMaterial - Not implemented material type = " +
                                                      typeName.ToString(CultureInfo.InvariantCulture));
                throw new NotImplementedException("SesamCoreMaterial - Not implemented material type = ");
            }
        }

        /// <summary>
        /// Method to check if the basic material formulted in Sif is supported
        /// </summary>
        /// <param name="name">Method is given the name identifier for the basic material, given by IMATI or IMACI</param>
        /// <returns></returns>
        public static bool IsBasicSifMaterialTypeSupported(string name)
        {
            // Padding to eight characters lets a short or untrimmed name compare equal to the
            // fixed-width identifier; a longer name is left unchanged and never matches. A null
            // name throws.
            if (name.PadRight(8) == "MISOSEL ") return true;
            return false;
        }
        #endregion

        #region public  properties

        /// <summary>
        /// Data used for sesam core api - this is the raw data in sif format
        /// </summary>
        public double[] Data { get;  }

        public int Id => _materialMatrix.Id;

        public bool ColumnMajorOrder => _materialMatrix.ColumnMajorOrder;

        public double[] T => _materialMatrix.T;


        #endregion

        #region private fields

        private readonly Matrix _materialMatrix;
        private readonly SesamFiniteElementType _elementType;

        #endregion

   }
}
