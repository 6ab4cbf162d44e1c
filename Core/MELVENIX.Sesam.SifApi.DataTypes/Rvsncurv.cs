#nullable disable
using System;
using System.Linq;

namespace MELVENIX.Sesam.SifApi.DataTypes;

/// <summary>
/// S-N curve data record of a fatigue result file: the fields of the record as they stand, after Nfield.
/// </summary>
[Serializable]
public class Rvsncurv
    : Card
{
    public Rvsncurv()
        : base("RVSNCURV")
    {
    }

    public double[] Values { get; protected set; } = Array.Empty<double>();

    public override void Initialize(double[] dataArray)
    {
        Nfield = (int)dataArray[0];
        Values = dataArray.Skip(1).Take(Nfield - 1).ToArray();
    }

    public override void InitializeSif(double[] dataArray) => Initialize(dataArray);

    public override double[] GetLfData() => Values.Prepend(Nfield).ToArray();

    public override double[] GetSifDataArray() => Values.ToArray();
}
