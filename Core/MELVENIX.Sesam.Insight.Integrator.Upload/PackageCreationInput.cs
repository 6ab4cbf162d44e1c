using MELVENIX.Sesam.Results.Floating.Core;
using MELVENIX.Sesam.Wind.DamageResults.Floating;

using SesamWindModel;

namespace MELVENIX.Sesam.Insight.Integrator.Upload;

/// <summary>
/// A record that contains the input for creating a Sesam package.
/// </summary>
public record PackageCreationInput
{
    /// <summary>The path of the project being uploaded.</summary>
    public string? ProjectFolderPath { get; init; }

    /// <summary>The <see cref="SesamWindExtensionSetUp"/> instance of the Sesam Wind file,
    /// containing the overall project setup.
    /// </summary>
    public SesamWindExtensionSetUp? Model { get; init; }

    /// <summary>The file name of the SWAP file.</summary>
    public string? SetupFileName { get; init; }

    /// <summary>The structure type.</summary>
    public StructureType StructureType { get; init; }

    /// <summary>The Sesam Predefined analysis workspace type in the Sesam Wind model being uploaded.</summary>
    public WorkspaceType WorkspaceType { get; init; }

    /// <summary>Specifies if the Member Check results shall be uploaded.</summary>
    public bool ShallUploadMemberCheckResults { get; init; }

    /// <summary>Specifies if the Joint Punching Check results shall be uploaded.</summary>
    public bool ShallUploadJointPunchCheckResults { get; init; }

    /// <summary>Specifies if the Floating FLS results shall be uploaded, and if so, the type of the report as represented by the <see cref="Results.Floating.Core.FloatingFlsReportType"/> enumeration.</summary>
    public FloatingFlsReportType? FloatingFlsReportType { get; init; }

    /// <summary>A list of <see cref="FatigueDamageResultModel"/> instances containing the Floating FLS results to be uploaded.</summary>
    public IList<FatigueDamageResultModel>? FloatingFlsResults { get; init; }

    /// <summary>A description string that identifies the current FLS results being uploaded, in the case of multiple or re-run analysis.</summary>
    public string? FloatingFlsDescription { get; init; }
}
