using System.Collections.Generic;
using MELVENIX.Sesam.Sif.Json;

namespace MELVENIX.Sesam.SifApi.CapacityModel
{
    /// <summary>
    /// Creates the S-N curve sector selector of a hot-spot model from its sectors, given directly or
    /// as read from the hot-spot JSON.
    /// </summary>
    public interface ISnCurveSectorSelectorFactory
    {
        ISnCurveSectorSelector Create(IReadOnlyList<SnCurveSectorSelection> sectors, (int, int) hotSpotModelId);

        ISnCurveSectorSelector CreateFromJson(List<SnCurveJson> sectors, (int, int) hotSpotModelId);
    }
}
