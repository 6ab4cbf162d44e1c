using System.Collections.Generic;
using static MELVENIX.Sesam.SifApi.Core.CoreDefinitions;

namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Implements data required for the fatigue analysis of a final design.
/// </summary>
public class FatigueRunData : MELVENIX.Sesam.SifApi.CapacityModel.IFatigueRunData
{
    /// <summary>
    /// Set only when the SN-curve defines a reference or cut-off thickness; while false every
    /// correction factor returns 1.0.
    /// </summary>
    private bool _isThicknessCorrectionComputerAssigned;
    private MELVENIX.Sesam.SifApi.CapacityModel.IThicknessCorrectionComputer? _thicknessCorrectionComputer;
    /// <summary>
    /// Number of factors held by the current computer; set by both overloads whenever they build
    /// a computer.
    /// </summary>
    private int _lengthOfThicknessCorrectionData;
    private readonly SesamCoreContext _sesamCoreContext;

    /// <summary>
    /// Initializes a new instance of the <see cref="FatigueRunData"/> class.
    /// </summary>
    /// <param name="snCurveInstitution"> the institution responsible for the SN-curve. </param>
    /// <param name="snCurveName"> the SN-curve name. </param>
    /// <param name="sesamCoreContext"> A reentrant SESAM core context owned by the host. </param>
    public FatigueRunData(
        string snCurveInstitution,
        string snCurveName,
        SesamCoreContext sesamCoreContext)
    {
        // Both names are fixed for the lifetime of the instance and are the lookup key into any
        // SN-curve library passed in later.
        SnCurveInstitution = snCurveInstitution;
        SnCurveName = snCurveName;
        _isThicknessCorrectionComputerAssigned = false;
        _sesamCoreContext = sesamCoreContext;
    }

    /// <summary>
    /// Gets the institution.
    /// </summary>
    public string SnCurveInstitution { get; }

    /// <summary>
    /// Gets the SN-curve name.
    /// </summary>
    public string SnCurveName { get; }

    /// <summary>
    /// Adds a thickness correction data.
    /// </summary>
    /// <param name="thicknessAtHotSpot"> the thickness at the hot spot computed in the FE-analysis. </param>
    /// <param name="snCurveLibrary"> an SN-curve library with relevant SN-curves used in the analysis. </param>
    public void AddThicknessCorrection(
        double thicknessAtHotSpot,
        MELVENIX.Sesam.SifApi.CapacityModel.ISnCurveLibrary snCurveLibrary)
    {
        MELVENIX.Sesam.SifApi.CapacityModel.IThicknessCorrectionData corrData = ThicknessCorrectionDataFactory.Create(
            snCurveLibrary.GetSnCurveSpecification(SnCurveInstitution, SnCurveName));
        // A curve with neither a positive reference thickness nor a positive cut-off thickness has
        // no thickness effect, so the correction is switched off instead of building a computer.
        if (corrData.t_ref <= 0.0 && corrData.t_cut <= 0.0)
        {
            _isThicknessCorrectionComputerAssigned = false;
            return;
        }

        // Replaces any computer from an earlier call, so only the latest hot spot thickness is
        // used.
        _thicknessCorrectionComputer = ThicknessCorrectionComputerFactory.Create(thicknessAtHotSpot, corrData, _sesamCoreContext);
        _lengthOfThicknessCorrectionData = _thicknessCorrectionComputer.ThicknessCorrectionFactors.Length;
        _isThicknessCorrectionComputerAssigned = true;
    }

    /// <summary>
    /// Computes the thickness correction factor.
    /// </summary>
    /// <returns> the thickness correction factor which is a number less than or equal to 1. </returns>
    public double ThicknessCorrectionFactor()
    {
        if (_isThicknessCorrectionComputerAssigned)
        {
            // Only the first factor is read, which suits the single-thickness overload that builds
            // one factor.
            return _thicknessCorrectionComputer!.ThicknessCorrectionFactors[0];
        }

        return 1.0;
    }

    /// <summary>
    /// Adds a thickness correction data.
    /// </summary>
    /// <param name="elementType"> the element type. </param>
    /// <param name="nodalThickness"> the nodal thickness for the element. </param>
    /// <param name="fatigueCheckPointElement"> the hot spot element information. </param>
    /// <param name="snCurveLibrary"> an SN-curve library with relevant SN-curves used in the analysis. </param>
    public void AddThicknessCorrection(
        SesamFiniteElementType elementType,
        List<double> nodalThickness,
        MELVENIX.Sesam.SifApi.CapacityModel.IFatigueCheckPointElement fatigueCheckPointElement,
        MELVENIX.Sesam.SifApi.CapacityModel.ISnCurveLibrary snCurveLibrary)
    {
        MELVENIX.Sesam.SifApi.CapacityModel.IThicknessCorrectionData corrData = ThicknessCorrectionDataFactory.Create(
            snCurveLibrary.GetSnCurveSpecification(SnCurveInstitution, SnCurveName));
        // Same switch-off rule as the single-thickness overload; the length is also reset so a
        // stale count cannot shift later indices.
        if (corrData.t_ref <= 0.0 && corrData.t_cut <= 0.0)
        {
            _isThicknessCorrectionComputerAssigned = false;
            _lengthOfThicknessCorrectionData = 0;
            return;
        }

        _thicknessCorrectionComputer = ThicknessCorrectionComputerFactory.Create(
            elementType,
            nodalThickness,
            fatigueCheckPointElement,
            corrData,
            _sesamCoreContext);
        // Recorded so the indexed lookup can fold an index that runs past the factor array back
        // into range.
        _lengthOfThicknessCorrectionData = _thicknessCorrectionComputer.ThicknessCorrectionFactors.Length;
        _isThicknessCorrectionComputerAssigned = true;
    }

    /// <summary>
    /// Computes the thickness correction factor.
    /// </summary>
    /// <param name="resultPointIndex"> the result point index. </param>
    /// <returns> the thickness correction factor which is a number less than or equal to 1. </returns>
    public double ThicknessCorrectionFactor(int resultPointIndex)
    {
        if (_isThicknessCorrectionComputerAssigned)
        {
            // Indices from the length up to twice the length map onto the same factors; for
            // example with 4 factors, index 5 reads factor 1. An index of twice the length or more
            // still runs past the array.
            if (resultPointIndex >= _lengthOfThicknessCorrectionData)
            {
                return _thicknessCorrectionComputer!.ThicknessCorrectionFactors[resultPointIndex - _lengthOfThicknessCorrectionData];
            }

            return _thicknessCorrectionComputer!.ThicknessCorrectionFactors[resultPointIndex];
        }

        return 1.0;
    }
}
