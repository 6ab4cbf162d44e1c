/*
 * Read-only view of a result case reference record. Each property reads straight from the wrapped
 * Rdresref on every call, and IsComplexResultCase is true for any nonzero Icompl.
 */
using MELVENIX.Sesam.SifApi.AnalysisModel;
using MELVENIX.Sesam.SifApi.DataTypes;

namespace MELVENIX.Sesam.Sif.FiniteElement.Model;

public class FiniteElementResultCase : IFiniteElementResultCase
{
    private readonly Rdresref _rdresref;

    public FiniteElementResultCase(Rdresref rdresref)
    {
        _rdresref = rdresref;
    }

    public int Ires { get { return _rdresref.Ires; } }
    public int Irno { get { return _rdresref.Irno; } }
    public int Ieres { get { return _rdresref.Ieres; } }       
    public int Icalty { get { return _rdresref.Icalty; } }
    public bool IsComplexResultCase { get { return _rdresref.Icompl != 0; } }
    public bool IsTimeDomainAnalysis { get { return _rdresref.IsTimeDomainAnalysis; } }
    public double TimeInstant { get { return _rdresref.TimeInstant; } }
    public double WaveDirection { get { return _rdresref.WaveDirection; } }
}
