namespace MELVENIX.Sesam.Sif.CapacityModel;

/// <summary>
/// Warnings a ULS capacity-model run collects instead of throwing, when the caller asks to ignore
/// the error (e.g. a transformed stress state that is not plane).
/// </summary>
public class SesamCoreUlsWarning
{
    private readonly List<string> _planeStressStateWarnings = new();

    public IReadOnlyList<string> PlaneStressStateWarnings => _planeStressStateWarnings;

    /// <summary>
    /// Records the message once; repeated messages are counted in <see cref="PlaneStressStateWarningCount"/>.
    /// </summary>
    public void UpdatePlaneStressStateWarningMessage(string message)
    {
        PlaneStressStateWarningCount++;
        if (!_planeStressStateWarnings.Contains(message))
            _planeStressStateWarnings.Add(message);
    }

    public int PlaneStressStateWarningCount { get; private set; }

    public bool HasPlaneStressStateWarningWarning() => _planeStressStateWarnings.Count > 0;

    public string PlaneStressStateWarningMessage => string.Join(Environment.NewLine, _planeStressStateWarnings);

    /// <summary>Appends a beta (stress line angle) warning; empty messages are ignored.</summary>
    public void UpdateBetaWarningMessage(string message)
    {
        if (!string.IsNullOrEmpty(message))
            BetaWarningMessage += message;
    }

    public bool HasBetaWarning() => !string.IsNullOrEmpty(BetaWarningMessage);

    public string BetaWarningMessage { get; private set; } = string.Empty;
}
