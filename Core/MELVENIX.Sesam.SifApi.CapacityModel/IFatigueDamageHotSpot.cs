using System.Collections.Generic;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// The damage entries of one hot spot, one per result case that reports it.
    /// </summary>
    public interface IFatigueDamageHotSpot
    {
        int Ihots { get; }
        List<IFatigueDamageResultCaseResult> Result { get; set; }
    }
}
