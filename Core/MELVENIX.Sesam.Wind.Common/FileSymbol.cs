namespace MELVENIX.Sesam.Wind.Common;

/// <summary>
/// The symbols of the Sesam file names (prefix + symbol + superelement number + extension, e.g.
/// "Jacket_T1.FEM"); callers write the value into names, so each member's name is the symbol itself.
/// </summary>
public enum FileSymbol
{
    T,
    S,
    L,
    R,
    F_,
    R_,
    S_,
    L_,
    L3_,
    S3_,
    _,
    ParametersFile,
    Logfile,
    BarToolPreprocessing,
}

/// <summary>
/// The descriptive names of the file symbols. They are extension members rather than enum aliases,
/// because an enum value with several names may print as any of them.
/// </summary>
public static class FileSymbolNames
{
    extension(FileSymbol)
    {
        public static FileSymbol StructuralModel => FileSymbol.T;
        public static FileSymbol Model => FileSymbol.S;
        public static FileSymbol StructureLoadsL => FileSymbol.L;
        public static FileSymbol StructureLoadsS => FileSymbol.S;
        public static FileSymbol StructureLoadsPL => FileSymbol.L3_;
        public static FileSymbol StructureLoadsPS => FileSymbol.S3_;
        public static FileSymbol WaveLoads => FileSymbol.L;
        public static FileSymbol WaveLoadsPermanent => FileSymbol.L3_;
        public static FileSymbol WaveTimings => FileSymbol.S;
        public static FileSymbol WaveTimingsPermanent => FileSymbol.S3_;
        public static FileSymbol ResultsInterface => FileSymbol.R;
        public static FileSymbol CardImageFile => FileSymbol.R;
        public static FileSymbol Underscore => FileSymbol._;
    }
}
