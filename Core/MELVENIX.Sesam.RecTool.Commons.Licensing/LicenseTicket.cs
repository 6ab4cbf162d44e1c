using System;
using com.sntl.licensing;

namespace MELVENIX.Sesam.RecTool.Commons.Licensing;

/// <summary>
/// Object encapsulating a license for this featurename.
/// The license is released when the <see cref="LicenseChecker"/> is disposed.
/// </summary>
public class LicenseTicket
{
    private readonly LoginSession session;

    /// <summary>
    /// Internal so that only a successful login inside this assembly can create a ticket.
    /// </summary>
    internal LicenseTicket(LoginSession session, string featureName)
    {
        FeatureName = featureName;
        this.session = session;   
    }
    public string FeatureName { get; }
    public LoginSession Session => session;
}

public static class LicenseFeatureNames
{
    public const string ScoreReconstruct = "SCORE_RECONSTRUCT";
    public const string ScorePrecompute = "SCORE_PRECOMPUTE";
}
