/*
 * Read-only contract that pairs a hot-spot model with a screening model.
 */
namespace MELVENIX.Sesam.Sif.Json
{
    public interface ISifFLSModelJson
    {
        public SifHotSpotModelJson HotSpotModel { get; }
        public SifScreeningModelJson ScreeningModel { get; }
    }
}
