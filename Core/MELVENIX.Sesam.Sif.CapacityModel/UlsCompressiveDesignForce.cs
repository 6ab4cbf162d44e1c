/*
 * Immutable set of compressive design force values plus Nsdb, its imaginary part, and Z. Each
 * constructor fills one subset of the force fields and sets all the rest to zero. Readers can
 * therefore tell which form was used only by which fields are non-zero.
 */
namespace MELVENIX.Sesam.Sif.CapacityModel;

public readonly struct UlsCompressiveDesignForce
{
    public UlsCompressiveDesignForce(double nSd, double nSb, double z)
    {
        // This form sets only the middle force, Nsdb and Z.
        NsdMiddle = nSd;
        NsdLower = 0;
        NsdUpper = 0;
        NsdMiddleReal = 0;
        NsdMiddleImag = 0;
        NsdLowerReal = 0;
        NsdUpperReal = 0;
        NsdLowerImag = 0;
        NsdUpperImag = 0;
        Nsdb = nSb;
        NsdbImag = 0;
        Z = z;
    }

    public UlsCompressiveDesignForce(bool complex, double nSdLower, double nSdUpper, double nSdb, double nSdbImag, double z)
    {
        NsdMiddle = 0;
        // With complex set, the two force values go to NsdMiddleReal and NsdMiddleImag rather than
        // NsdLower and NsdUpper, and nSdbImag is kept. Example: (true, 3, 4, 10, 1, z) gives
        // NsdMiddleReal 3, NsdMiddleImag 4, Nsdb 10, NsdbImag 1 and NsdLower 0.
        if (complex)
        {
            NsdLower = 0;
            NsdUpper = 0;
            NsdMiddleReal = nSdLower;
            NsdMiddleImag = nSdUpper;
            NsdbImag = nSdbImag;
        }
        else
        {
            NsdLower = nSdLower;
            NsdUpper = nSdUpper;
            NsdMiddleReal = 0;
            NsdMiddleImag = 0;
            // In the real case nSdbImag is ignored.
            NsdbImag = 0;
        }
        NsdLowerReal = 0;
        NsdUpperReal = 0;
        NsdLowerImag = 0;
        NsdUpperImag = 0;
        Nsdb = nSdb;
        Z = z;
    }

    public UlsCompressiveDesignForce(double nsdLowerReal, double nsdUpperReal, double nsdLowerImag, double nsdUpperImag, double nSdb, double nSdbImag, double z)
    {
        // This form carries separate real and imaginary parts for the lower and upper values,
        // while the middle and plain lower/upper fields stay zero.
        NsdMiddle = 0;
        NsdLower = 0;
        NsdUpper = 0;
        NsdMiddleReal = 0;
        NsdMiddleImag = 0;
        NsdLowerReal = nsdLowerReal;
        NsdUpperReal = nsdUpperReal;
        NsdLowerImag = nsdLowerImag;
        NsdUpperImag = nsdUpperImag;
        Nsdb = nSdb;
        NsdbImag = nSdbImag;
        Z = z;
    }

    public double NsdMiddle { get;  }
    public double NsdLower { get;  }
    public double NsdUpper { get; }

    public double NsdMiddleReal { get; }
    public double NsdMiddleImag { get; }
    public double NsdLowerReal { get; }
    public double NsdUpperReal { get; }
    public double NsdLowerImag { get; }
    public double NsdUpperImag { get; }
    public double Nsdb { get; }
    public double NsdbImag { get; }
    public double Z { get; }

    /// <summary>
    /// Like its counterpart in the beam resultants, this static helper lists every field, including
    /// the zeroed ones, and is not used by object.ToString.
    /// </summary>
    public static string ToString(UlsCompressiveDesignForce compressiveDesignForce)
    {
        return $"NsdMiddle: {compressiveDesignForce.NsdMiddle}, NsdLower: {compressiveDesignForce.NsdLower}, NsdUpper: {compressiveDesignForce.NsdUpper}, " +
               $"NsdMiddleReal: {compressiveDesignForce.NsdMiddleReal}, NsdMiddleImag: {compressiveDesignForce.NsdMiddleImag}, " +
               $"NsdLowerReal: {compressiveDesignForce.NsdLowerReal}, NsdUpperReal: {compressiveDesignForce.NsdUpperReal}, " +
               $"NsdLowerImag: {compressiveDesignForce.NsdLowerImag}, NsdUpperImag: {compressiveDesignForce.NsdUpperImag}, " +
               $"Nsdb: {compressiveDesignForce.Nsdb}, NsdbImag: {compressiveDesignForce.NsdbImag}, Z: {compressiveDesignForce.Z}";
    }
}
