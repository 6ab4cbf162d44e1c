namespace MELVENIX.Sesam.Wind.Common;

/// <summary>
/// The symbols of the Sesam file names (prefix + symbol + superelement number + extension, e.g.
/// "Jacket_T1.FEM"); callers write the value into names, so each member's name is the symbol itself.
/// The solver's results are "&lt;prefix&gt;R&lt;n&gt;.SIN" (as FindRSinFileName and the messages name them),
/// Framework's "&lt;prefix&gt;F&lt;n&gt;.SIN", and Wajac's "X_S&lt;n&gt;.FEM" and "X_L&lt;n&gt;.FEM" (the names the wave-load
/// lists and the seismic merge parse), so R_, F_, S_ and L_ and the symbols parsed out of those names print
/// R, F, S and L.
/// </summary>
public enum FileSymbol
{
    T,
    S,
    L,
    R,
    F,
    L3_,
    S3_,
    _,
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
        public static FileSymbol S_ => FileSymbol.S;
        public static FileSymbol L_ => FileSymbol.L;
        public static FileSymbol R_ => FileSymbol.R;
        public static FileSymbol F_ => FileSymbol.F;
        public static FileSymbol ParametersFile => FileSymbol.R;
        public static FileSymbol Logfile => FileSymbol.F;
    }
}
