/*
 * Holds a stiffener's per-point average membrane and shear stresses together with the design
 * stresses StiffenerStressAssembler derives from them.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes
{
    internal readonly record struct StiffenerDesignStresses(
        List<double> AverageLongitudinalMembraneStresses,
        List<double> AverageTransverseMembraneStresses,
        List<double> AverageShearStresses,
        double SigmaYSd,
        double SigmaY1Sd,
        double SigmaY2Sd,
        double TauSd
    );
}
