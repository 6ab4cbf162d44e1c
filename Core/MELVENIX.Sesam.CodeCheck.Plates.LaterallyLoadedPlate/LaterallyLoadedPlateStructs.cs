using System;
using System.Collections.Generic;
using System.Linq;

namespace MELVENIX.Sesam.CodeCheck.Plates.LaterallyLoadedPlate
{
    /// <summary>
    /// Plate load as given by the caller. Psd has one or four entries; each Ssd entry has at least
    /// three values.
    /// </summary>
    public struct LaterallyLoadedPlateLoad
    {
        /// <summary>
        /// Pdi; the local design pressure, the values refer to the four corner of the plate, in right-handed order starting from origin 
        /// </summary>
        public List<double> Psd { get; set; }
        /// <summary>
        /// Sdi; the local in-plane biaxial stresses; each item will contain 3 values corresponding to SigmaX, SigmaY, TauXY respectively
        /// </summary>
        public List<List<double>> Ssd { get; set; }
    }

    /// <summary>
    /// Load at one corner, built from LaterallyLoadedPlateLoad by LaterallyLoadedPlateCheck.
    /// </summary>
    public struct LaterallyLoadedPlateLoadPoint
    {
        /// <summary>
        /// Pdi; the local design pressure for the current corner of the plate
        /// </summary>
        public double Pdi { get; set; }
        /// <summary>
        /// Sdi; the local in-plane biaxial stresses for the current corner of the plate
        /// </summary>
        public List<double> Sdi { get; set; }
    }

  /// <summary>
  /// Plate geometry and material. Sp and Lp must be non-zero for the ratio properties below.
  /// </summary>
  public struct LaterallyLoadedPlateModel
  {
        /// <summary>
        /// CapacityModelId, below optional values can be overriden by the ones from supplied capacity model
        /// </summary>
        public string CapacityModelId { get; set; }
        /// <summary>
        /// Tp; Net thickness of plate, including Kc reductions
        /// </summary>
        public double Tp { get; set; }
        /// <summary>
        /// Sp; Plate breadth [mm], as specified in Pitype data set
        /// </summary>
        public double Sp { get; set; }
        /// <summary>
        /// Lp; Plate length [mm], as specified in Pitype data set
        /// </summary>
        public double Lp { get; set; }
        /// <summary>
        /// Material properties for the plate
        /// </summary>
        public Material Material { get; set; }
        /// <summary>
        /// Example: Tp 10 and Sp 500 give (10/500)^2 = 0.0004.
        /// </summary>
        public double ToS2 
    {
      get { return Math.Pow(this.Tp / this.Sp, 2.0); }
    }
    /// <summary>
    /// Example: Sp 500 and Lp 2000 give (500/2000)^2 = 0.0625.
    /// </summary>
    public double SoL2
    {
      get { return Math.Pow(this.Sp / this.Lp, 2.0); }
    }
    /// <summary>
    /// Design yield stress. Example: fy 355 and GammaM 1.15 give about 308.7.
    /// </summary>
    public double FoG
    {
      get { return this.Material.fy / this.Material.GammaM; }
    }
  }
}
