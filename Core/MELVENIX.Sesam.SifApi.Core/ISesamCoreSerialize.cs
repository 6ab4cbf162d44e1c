/*
 * A named object with a field count whose data is read and set as double arrays.
 */
namespace MELVENIX.Sesam.SifApi.Core;

public interface ISesamCoreSerialize : ISesamCoreName
{
    int Nfield { get; }
    double[] GetLfData();
    void SetLfData(double[] data);
    void SetData(double[] data);
}
