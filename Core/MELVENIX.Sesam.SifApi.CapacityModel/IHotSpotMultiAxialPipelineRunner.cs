using System.Collections.Generic;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.SifApi.DataTypes;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Runs the multiaxial assessment of one hot spot.
    /// </summary>
    public interface IHotSpotMultiAxialPipelineRunner
    {
        HotSpotPipelineHotSpotOutput ProcessHotSpot(HotSpotPipelineTask task);
    }
}
