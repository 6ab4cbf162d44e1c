using System.ComponentModel;

namespace MELVENIX.Sesam.Wind.Common;

/// <summary>
/// File extensions of the Sesam files; callers take the text through GetDescription().
/// </summary>
public enum FileExtension
{
    [Description(".FEM")] Main,
    [Description(".SIN")] Sin,
    [Description(".SIF")] Sif,
    [Description(".interface")] InterfaceFile,
    /// <summary>The model ("skeleton") S-file, a FEM file.</summary>
    [Description(".FEM")] SKJELETT,
}

/// <summary>
/// File-name prefixes that the analysis programs write; callers take the text through GetDescription().
/// </summary>
public enum FilePrefix
{
    [Description("L")] L,
    [Description("X_")] X_,
    /// <summary>The prefix of the wave-load files that Wajac writes.</summary>
    [Description("X_")] WindLoad,
}

/// <summary>
/// How the wind (superelement or interface) loads are given for a load case.
/// </summary>
public enum SuperelementFormatType
{
    None,
    Sin,
    Dat,
    Bladed,
    BHawC,
    HAWC,
    JONSWAP,
    TimeDomain,
    Spectral,
    Spatial,
    MUDIFT_file,
    Stiffness_mass,
    Structural_mass,
    Structure_only,
    File_no_loads,
    Full_model,
}

public static class SuperelementFormatTypeExtensions
{
    /// <summary>The text and the format, for a status line (a blank when the format is None).</summary>
    public static string GetTypeInfo(this SuperelementFormatType type, string text)
        => type == SuperelementFormatType.None ? " " : $"{text}{type} ";
}

/// <summary>
/// Where buoyancy and marine growth come from.
/// </summary>
public enum BuoyancyAndMarineGrowthType
{
    Manual,
    FromFile,
    FromFileWithMarineGrowth,
}

/// <summary>
/// The wave kind a Wajac input file asks for.
/// </summary>
public enum WajacWaveType
{
    Regular,
    Irregular,
    Hybrid,
    HybridWithWave,
}
