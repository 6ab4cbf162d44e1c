namespace MELVENIX.Sesam.Wind.Common;

/// <summary>
/// The letters of the Sesam file names (prefix + symbol + superelement number + extension, e.g.
/// "Jacket_T1.FEM"); callers write the value into names, so each name is the symbol itself and the
/// descriptive names stand for the same letters.
/// </summary>
public enum FileSymbol
{
    T,
    S,
    L,
    R,
    F,
    F_,
    R_,
    S_,
    L_,
    L3_,
    S3_,
    _,
    StructuralModel = T,
    Model = S,
    StructureLoadsL = L,
    StructureLoadsS = S,
    StructureLoadsPL = L3_,
    StructureLoadsPS = S3_,
    ResultsInterface = R,
    CardImageFile = R,
    Underscore = _,
    WaveLoads = L,
    WaveLoadsPermanent = L3_,
    WaveTimings = S,
    WaveTimingsPermanent = S3_,
    ParametersFile = 100,
    Logfile,
    BarToolPreprocessing,
}
