using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.CapacityModel;
using MELVENIX.Sesam.SifApi.DataTypes;
using System.Runtime.CompilerServices;
using System;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    /// <summary>
    /// An interface for the fatigue check point stress curve
    /// </summary>
    public interface IFatigueCheckPointStressCurve
    {
        /// <summary>
        /// Provides the stress curve over the fatigue check point
        /// <para>
        /// Is given a level to stress map where the double array is as follows:
        /// </para>
        /// <list type="bullet">
        /// <item>
        /// <description>Single beam: Axial, Bending, Torsion, Shear, Bending-0, Bending-120 and Bending (sqrt)</description>
        /// </item>
        /// <item>
        /// <description>Double beam:  Axial, Bending and Shear</description>
        /// </item>
        /// <item>
        /// <description>Triple beam:  Tension, (Not used. Reserved for shear stress), Shear and Comp. bending</description>
        /// </item>
        /// <item>
        /// <description>Shell:        Axial, Bending and Shear</description>
        /// </item>
        /// </list>
        /// </summary>
        /// <param name="levelStresses">Stresses for every level that influences the fatigue check point</param>
        /// <returns>Returns the stress map that contains the stress type names and a list of stresses per name for each level</returns>
        SortedDictionary<int, List<double[]>> GetStressesAtReadOutPoints(SortedDictionary<int, List<double[]>> levelStresses);

        /// <summary>
        /// The stress result points used in preprocessing or system recovery
        /// </summary>
        List<double> ResultPoints { get; }
    }
}
