/*
 * Immutable pair of design axial force and moment, each split into real and imaginary parts, plus
 * an offset point for the beam neutral axis. The first constructor sets both imaginary parts to
 * zero.
 */
namespace MELVENIX.Sesam.Sif.CapacityModel;
using MELVENIX.Sesam.SifApi.Core;

public readonly struct UlsBeamDesignResultants
{
    public UlsBeamDesignResultants(double designForceXxReal, double designMomentXyReal, Point beamNeutralAxisOfPlateOffset)
    { 
        ForceXxReal = designForceXxReal;
        ForceXxImag = 0;
        MomentXyReal = designMomentXyReal;
        MomentXyImag = 0;
        BeamNeutralAxisOfPlateOffset = beamNeutralAxisOfPlateOffset;
    }

    public UlsBeamDesignResultants(double designForceXxReal, double designForceXxImag, double designMomentXyReal, double designMomentXyImag, Point beamNeutralAxisOfPlateOffset)
    { 
        ForceXxReal = designForceXxReal;
        ForceXxImag = designForceXxImag;
        MomentXyReal = designMomentXyReal;
        MomentXyImag = designMomentXyImag;
        BeamNeutralAxisOfPlateOffset = beamNeutralAxisOfPlateOffset;
    }

    public double ForceXxReal { get; }
    public double ForceXxImag { get; }
    public double MomentXyReal { get; }
    public double MomentXyImag { get; }
    public Point BeamNeutralAxisOfPlateOffset { get; }

    /// <summary>
    /// Being static with a parameter, this does not override object.ToString, so interpolating the
    /// struct directly does not use this format.
    /// </summary>
    public static string ToString(UlsBeamDesignResultants beamDesignResultants)
    {
        return $"ForceXxReal: {beamDesignResultants.ForceXxReal}, ForceXxImag: {beamDesignResultants.ForceXxImag}, " +
               $"MomentXyReal: {beamDesignResultants.MomentXyReal}, MomentXyImag: {beamDesignResultants.MomentXyImag}, " +
               $"BeamNeutralAxisOfPlateOffset: {beamDesignResultants.BeamNeutralAxisOfPlateOffset}";
    }
}
