/*
 * Maps a selected load case, given either by name or by external numeric ID, to an internal result
 * case ID. The two dictionaries are consulted only when IsConfigured is true. An unconfigured
 * message or a missing key throws InvalidOperationException rather than returning a default value.
 */
namespace MELVENIX.Sesam.Core.Workflow.Sestra.Messages
{
    public class ResultCaseLookupMessage
    {
        public bool IsConfigured { get; set; }

        public Dictionary<string, int> ResultCaseIdInternalByResultCaseName { get; set; }

        public Dictionary<int, int> ResultCaseIdInternalByLoadCaseIdExternal { get; set; }

        public static int GetResultCaseIdInternal(
            MELVENIX.Sesam.Core.Sestra.StringOrNumber loadCaseExternal,
            ResultCaseLookupMessage message)
        {
            // This check comes first, so an unconfigured lookup rejects every selection whatever
            // its form, and the dictionaries are never touched.
            if (!message.IsConfigured)
            {
                throw new InvalidOperationException(
                    "Specific load cases were selected for analysis, but this is not supported within the current workflow. " +
                    "Selection of load cases is only supported when performing analysis based on a Sesam Results Interface file.");
            }

            // A selection held as a string is looked up only in the name dictionary. A numeric one
            // is looked up only in the external ID dictionary, so there is no fallback between the
            // two.
            if (loadCaseExternal.IsString)
            {
                if (message.ResultCaseIdInternalByResultCaseName.TryGetValue(loadCaseExternal.GetString(), out int rci))
                {
                    return rci;
                }

                throw new InvalidOperationException(
                    $"Result case \"{loadCaseExternal.GetString()}\" was selected by name, but no result case with that name exists in the displacement source.");
            }

            if (message.ResultCaseIdInternalByLoadCaseIdExternal.TryGetValue(loadCaseExternal.GetInt(), out int rciFem))
            {
                return rciFem;
            }

            throw new InvalidOperationException(
                $"FEM Load case {loadCaseExternal.GetInt()} was selected by ID, but no internal result case ID can be mapped to it. " +
                "Selection of load cases is not supported for time history results.");
        }
    }
}
