/*
 * Read-only contract for a named series of double values.
 */
namespace MELVENIX.Sesam.Sif.Json
{
    public interface ISifDataTypeJson
    {
        public string Name { get; }
        public double[] Data { get; }
    }
}
