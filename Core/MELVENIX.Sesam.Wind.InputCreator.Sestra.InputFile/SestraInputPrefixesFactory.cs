/*
 * Builds SestraInputPrefixesModel, which holds the structure, loads, results and matrix prefixes.
 * Every factory sets the matrix prefix equal to the results prefix. With multiple L files the
 * loads prefix is the description of FilePrefix.L; otherwise the results prefix also serves as the
 * loads prefix. The model has only a private constructor and get-only properties, so it is built
 * solely through its internal factories and cannot change afterwards.
 */
using MELVENIX.Sesam.Wind.Common;
using MELVENIX.Sesam.Wind.Helpers.Extensions;

namespace MELVENIX.Sesam.Wind.InputCreator.Sestra.InputFile
{
    public static class SestraInputPrefixesFactory
    {
        /// <summary>
        /// For example, ('S', 'R', false) gives structure 'S' and 'R' for loads, results and
        /// matrix; with true, loads comes from FilePrefix.L and results and matrix are 'R'.
        /// </summary>
        public static SestraInputPrefixesModel CreatePrefixes(string structurePrefix, string resultsPrefix, bool usesMultipleLFiles)
            => usesMultipleLFiles
                ? SestraInputPrefixesModel.CreateForMultipleLoadFiles(
                    structurePrefix,
                    FilePrefix.L.GetDescription(),
                    resultsPrefix)
                : CreatePrefixes(structurePrefix, resultsPrefix);

        public static SestraInputPrefixesModel CreatePrefixes(string structurePrefix, string loadsPrefix)
            => SestraInputPrefixesModel.CreateInstance(structurePrefix, loadsPrefix);

        public static SestraInputPrefixesModel CreatePrefixes(string structurePrefix, string loadsPrefix, string resultsPrefix)
            => SestraInputPrefixesModel.CreateInstance(structurePrefix, loadsPrefix, resultsPrefix);
    }

    public class SestraInputPrefixesModel
    {
        public string StructurePrefix { get; }
        public string LoadsPrefix { get; }
        public string ResultsPrefix { get; }
        public string MatrixPrefix { get; }

        internal static SestraInputPrefixesModel CreateForMultipleLoadFiles(string structurePrefix, string loadsPrefix, string resultsAndMatrixPrefix)
            => new SestraInputPrefixesModel(structurePrefix, loadsPrefix, resultsAndMatrixPrefix, resultsAndMatrixPrefix);

        internal static SestraInputPrefixesModel CreateInstance(string structurePrefix, string loadsResultsAndMatrixPrefix)
            => new SestraInputPrefixesModel(structurePrefix, loadsResultsAndMatrixPrefix, loadsResultsAndMatrixPrefix, loadsResultsAndMatrixPrefix);

        internal static SestraInputPrefixesModel CreateInstance(string structurePrefix, string loadsPrefix, string resultsPrefix)
            => new SestraInputPrefixesModel(structurePrefix, loadsPrefix, resultsPrefix, resultsPrefix);

        private SestraInputPrefixesModel(string structurePrefix, string loadsPrefix, string resultsPrefix, string matrixPrefix)
        {
            StructurePrefix = structurePrefix;
            LoadsPrefix = loadsPrefix;
            ResultsPrefix = resultsPrefix;
            MatrixPrefix = matrixPrefix;
        }
    }
}
