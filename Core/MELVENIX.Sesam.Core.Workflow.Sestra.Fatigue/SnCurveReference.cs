namespace MELVENIX.Sesam.Core.Workflow.Sestra.Fatigue;

/// <summary>
/// Reference to an S-N Curve of limited fatigue strength.
///
/// The identifier of an S-N Curve is given by the Curve institution name and S-N Curve name.
/// The Curve name shall be unique within the publications of a given Curve institution.
/// </summary>
public class SnCurveReference
{
    /// <summary>
    /// Gets or sets the publishing institution of the S-N curve.
    /// </summary>
    public string SnCurveInstitution { get; set; }

    /// <summary>
    /// Gets or sets the curve name within the publication of the given institution.
    /// e.g. CurveC
    /// </summary>
    public string SnCurveName { get; set; }
}
