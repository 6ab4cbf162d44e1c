/*
 * Returns a transformed weld normal line vector for a given result point id.
 */
namespace MELVENIX.Sesam.SifApi.CapacityModel;

public interface ITransformedWeldNormalLine
{
    double[] GetTransformedWeldNormalLine(int resultPointId);
}
