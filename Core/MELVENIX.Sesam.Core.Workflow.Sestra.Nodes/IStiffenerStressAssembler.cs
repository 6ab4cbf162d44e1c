/*
 * Contract for turning lists of averaged longitudinal membrane, transverse membrane and shear
 * stresses into stiffener design stresses under a caller-chosen effective width method.
 */
using MELVENIX.Sesam.CodeCheck.Core;
using MELVENIX.Sesam.CodeCheck.Plates;
using static MELVENIX.Sesam.CodeCheck.Plates.CommonEnums;
using MELVENIX.Sesam.Core.Workflow.Sestra.Messages;
using MELVENIX.Sesam.SifApi.AnalysisModel;
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    internal interface IStiffenerStressAssembler
    {
        /// <summary>
        /// The interface does not require the three stress lists to have equal length or hold any
        /// items; implementations decide how to treat them.
        /// </summary>
        public StiffenerDesignStresses ComputeDesignStresses(
                        List<double> averageLongitudinalMembraneStresses,
                        List<double> averageTransverseMembraneStresses,
                        List<double> averageShearStresses,
                        EffectiveWidthMethod effectiveWidthMethod
                       );
}
}
