/*
 * Holds string tokens enclosed in '#' characters that are named after Sestra input values. RSel
 * groups eight numbered tokens; the others sit directly on the outer class.
 */
namespace MELVENIX.Sesam.Wind.InputCreator.Sestra.InputFile
{
    internal static class SestraInputVariables
    {
        public static class RSel
        {
            /// <summary>
            /// Each of these tokens is five characters long, counting both '#' signs.
            /// </summary>
            public const string Is1 = "#IS1#";
            public const string Is2 = "#IS2#";
            public const string Is3 = "#IS3#";
            public const string Is4 = "#IS4#";
            public const string Is5 = "#IS5#";
            public const string Is6 = "#IS6#";
            public const string Is7 = "#IS7#";
            public const string Is8 = "#IS8#";
        }
        
        /// <summary>
        /// The dots pad each prefix token, so adding or removing a dot changes the exact string
        /// that any match on it must find.
        /// </summary>
        public const string ModelFilePrefix =  "#....................................................PREFIX#";
        public const string LoadFilePrefix = "#................................................LOADPREFIX#";
        public const string ResultsFilePrefix = "#.............................................RESULTSPREFIX#";
        public const string MatrixFilePrefix = "#..............................................MATRIXPREFIX#";
        public const string Stf = "#STF#";
        /// <summary>
        /// AlphaM, AlphaK and FrspH are each padded with dots to ten characters.
        /// </summary>
        public const string AlphaM = "#..ALPHAM#";
        public const string AlphaK = "#..ALPHAK#";
        public const string FrspH = "#.......H#";
        public const string EigaEi6 = "#EI6#";
        public const string Eig = "#EIG#";
        public const string ITop = "#ITP#";
        public const string Imo = "#IMO#";
        public const string OutputFormat = "#RNAMFORMAT#";
    }
}
