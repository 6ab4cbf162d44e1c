/*
 * Read-only contract that holds two nullable models, so either may be absent.
 */
namespace MELVENIX.Sesam.Sif.Json
{
    public interface ISifSesamCoreModelJson
    {
        public SifFLSModelJson? FLSModel { get; }
        public SifULSModelJson? ULSModel { get; }
    }
}
