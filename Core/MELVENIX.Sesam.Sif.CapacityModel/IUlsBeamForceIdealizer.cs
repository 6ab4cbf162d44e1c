/*
 * Exposes a list of BeamForceAndResultants through the ConstantBeamForce property.
 */
using System.Collections.Generic;

namespace MELVENIX.Sesam.Sif.CapacityModel
{
    public interface IUlsBeamForceIdealizer
    {
        List<BeamForceAndResultants> ConstantBeamForce { get; }
    }
}
