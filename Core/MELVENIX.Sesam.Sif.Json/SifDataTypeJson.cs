/*
 * Pairs a name with a numeric data array; the type parameter is limited to ISifDataType
 * implementations.
 */
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.Json;

public class SifDataTypeJson<T>  : ISifDataTypeJson
    where T : ISifDataType
{
    public SifDataTypeJson()
    {
    }

    public SifDataTypeJson(string name, double[] data)
    {
        Name = name;
        Data = data;
    }

    public string Name { get; set; }
    public double[] Data { get; set; }
}
