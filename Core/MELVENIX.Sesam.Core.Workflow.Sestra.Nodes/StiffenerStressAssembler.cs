/*
 * Reduces three-point average stresses of a stiffener to design values: the transverse maximum and
 * minimum, a mean shear, and a governing transverse stress. It returns them together with the
 * input lists.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using static MELVENIX.Sesam.CodeCheck.Plates.CommonEnums;

namespace MELVENIX.Sesam.Core.Workflow.Sestra.Nodes;

/// <inheritdoc />
internal class StiffenerStressAssembler : IStiffenerStressAssembler
{
    public StiffenerDesignStresses ComputeDesignStresses(
        List<double> averageLongitudinalMembraneStresses,
        List<double> averageTransverseMembraneStresses,
        List<double> averageShearStresses,
        EffectiveWidthMethod effectiveWidthMethod
    )
    {
        // Method2 zeroes the transverse list in place, so the caller's list changes and the design
        // transverse stresses all become 0.
        if (effectiveWidthMethod == EffectiveWidthMethod.Method2)
        {
            for (var i=0; i < averageTransverseMembraneStresses.Count; i++)
            {
                averageTransverseMembraneStresses[i] = 0;
            }
        }
        // Max and Min throw on an empty list.
        double sigmaY1Sd = averageTransverseMembraneStresses.Max();
        double sigmaY2Sd = averageTransverseMembraneStresses.Min();
        // Needs at least three shear entries; entries after the third are ignored.
        double tauSd = ( averageShearStresses[0] + averageShearStresses[1] + averageShearStresses[2] ) / 3.0;
        // This is the edge mean plus a quarter of the edge difference. For edges 10 and 30: 20 + 5
        // = 25.
        double pMembEdge = (averageTransverseMembraneStresses[0] + averageTransverseMembraneStresses[2]) * 0.5
                           + Math.Abs(averageTransverseMembraneStresses[0] - averageTransverseMembraneStresses[2]) * 0.25;
        
        // For transverse values [10, 15, 30] the candidates are 15, 7.5, 22.5 and 25, so sigmaYSd
        // is 25.
        double sigmaYSd = new List<double>
        {
            averageTransverseMembraneStresses[1],
            0.75 * averageTransverseMembraneStresses[0],
            0.75 * averageTransverseMembraneStresses[2],
            pMembEdge
        }.Max();

        return new StiffenerDesignStresses(
            averageLongitudinalMembraneStresses,
            averageTransverseMembraneStresses,
            averageShearStresses,
            sigmaYSd,
            sigmaY1Sd,
            sigmaY2Sd,
            tauSd);
    }
}
