/*
 * Immutable result of StiffenerCheck.ComputeDesignLateralLoad: the line loads it derives and the
 * side chosen for the column check; it computes nothing itself.
 */
namespace MELVENIX.Sesam.CodeCheck.Plates.StiffenerChecks;

public readonly struct DesignLateralLoadParameters
{
    public DesignLateralLoadParameters(double qdir, double qFe, double q0PlateSide, double q0StiffenerSide, double qSdPlateSide,
        double qSdStiffenerSide, ColumnCheckSideOption columnCheckSide)
    {
        Qdir = qdir;
        QFE = qFe;
        Q0PlateSide = q0PlateSide;
        Q0StiffenerSide = q0StiffenerSide;
        QSdPlateSide = qSdPlateSide;
        QSdStiffenerSide = qSdStiffenerSide;
        ColumnCheckSide = columnCheckSide;
    }

    public double Qdir { get; }
    public double QFE { get; }
    public double Q0PlateSide { get; }
    public double Q0StiffenerSide { get; }
    public double QSdPlateSide { get; }
    public double QSdStiffenerSide { get; }
    /// <summary>
    /// With PlateSide or StiffenerSide, the other side's QSd value is zero.
    /// </summary>
    public ColumnCheckSideOption ColumnCheckSide { get; }
}
