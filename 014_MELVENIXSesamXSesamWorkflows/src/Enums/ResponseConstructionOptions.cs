namespace MELVENIX.SesamX.SesamWorkflows.Enums;
/// <summary>
/// Chooses whether response time data is read from an existing TD1 or TD2 file or built from TF2.
/// </summary>
public enum ResponseConstructionOptions
{
    /// <summary>
    /// Use existing TD1 file for 1D acceleration
    /// </summary>
    TD1,

    /// <summary>
    /// Calculate TD1 from TF2, both 1D and 2D acceleration
    /// </summary>
    TD1F2T,

    /// <summary>
    /// Use existing TD2 file for 6D acceleration
    /// </summary>
    TD2
}
