/*
 * Holds one result point's damage and cycle count. When built with the full constructor, it also
 * holds result case, entity number, sector index and critical-plane index. The short constructor
 * leaves those four unset, and their getters then throw ApplicationException instead of returning
 * 0. ResultPointNumber, Damage and NumberOfCycles are always readable, and these three are the
 * only values FatigueResultWriter reads, so the short form is enough for writing while the reader
 * builds the full form.
 */
using MELVENIX.Sesam.SifApi.Storage.Fatigue;

namespace MELVENIX.Sesam.Sif.Storage.Fatigue;

public class ResultPointDamageResult : IResultPointDamageResult
{
    /// <summary>
    /// Separate flags are kept because an int field's default 0 cannot tell an unset value from a
    /// stored 0.
    /// </summary>
    private readonly bool _isResultCaseSet;
    private readonly bool _isSesamEntityNumberSet;
    private readonly bool _isSectorIndexSet;
    private readonly bool _isCriticalPlaneIndexSet;

    private readonly int _resultCase;
    private readonly int _sesamEntityNumber;
    private readonly int _sectorIndex;
    private readonly int _criticalPlaneIndex;

    /// <summary>
    /// ResultCase, SesamEntityNumber, SectorIndex and CriticalPlaneIndex throw on access after this
    /// constructor.
    /// </summary>
    public ResultPointDamageResult(int resultPointNumber, double damage, double numberOfCycles)
    {
        ResultPointNumber = resultPointNumber;
        Damage = damage;
        NumberOfCycles = numberOfCycles;
        _isResultCaseSet = false;
        _isSesamEntityNumberSet = false;
        _isSectorIndexSet = false;
        _isCriticalPlaneIndexSet = false;
    }

    /// <summary>
    /// Sets all four flags, so every getter returns its stored value.
    /// </summary>
    public ResultPointDamageResult(int resultPointNumber, int resultCase, int sesamEntityNumber, double damage,
        double numberOfCycles, int sectorIndex, int criticalPlaneIndex)
    {
        ResultPointNumber = resultPointNumber;
        _resultCase = resultCase;
        _sesamEntityNumber = sesamEntityNumber;
        Damage = damage;
        NumberOfCycles = numberOfCycles;
        _sectorIndex = sectorIndex;
        _criticalPlaneIndex = criticalPlaneIndex;
        _isResultCaseSet = true;
        _isSesamEntityNumberSet = true;
        _isSectorIndexSet = true;
        _isCriticalPlaneIndexSet = true;
    }
    
    public int ResultPointNumber { get; }

    public int ResultCase
    {
        get
        {
            if (_isResultCaseSet) return _resultCase;
            throw new ApplicationException("ResultPointDamageResult.ResultCase - is not set - Use the full constructor.");
        }
    }

    public int SesamEntityNumber
    {
        get
        {
            if (_isSesamEntityNumberSet) return _sesamEntityNumber;
            throw new ApplicationException("ResultPointDamageResult.SesamEntityNumber - is not set - Use the full constructor.");
        }
    }

    public double Damage { get; }

    public double NumberOfCycles { get; }

    public int SectorIndex
    {
        get
        {
            if (_isSectorIndexSet) return _sectorIndex;
            throw new ApplicationException("ResultPointDamageResult.SectorIndex - is not set - Use the full constructor.");
        }
    }

    public int CriticalPlaneIndex
    {
        get
        {
            if (_isCriticalPlaneIndexSet) return _criticalPlaneIndex;
            throw new ApplicationException("ResultPointDamageResult.CriticalPlaneIndex - is not set - Use the full constructor.");
        }
    }
}
