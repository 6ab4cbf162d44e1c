/*
 * Writes BGRAV cards, one per load case, into an L FEM file that sits next to an S file.
 * AddGravityLoads reads the S file's discretization and passes its Index.End as the load-case
 * count. It builds the L file name from the prefix and superelement number, then hands both to
 * AddBgravCardsByCopiedFile. That method copies the L file to a .tmp file, holding back its IEND
 * card and dropping BGRAV cards for load cases up to the count. It then appends one new two-line
 * card per load case, writes IEND last and moves the copy over the original. A failed rewrite is
 * logged, not thrown.
 */
using System;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Logger;
using MELVENIX.Sesam.Wind.NewDataMerger.Wind;
using MELVENIX.Sesam.Wind.Helpers.FEMFile;

namespace MELVENIX.Sesam.Wind.InputCreator.Sestra.Gravity
{
    /// <summary>
    /// This class is used when the gravity load shall be added by the Wind kernel. The gravity load has been requested to be taken into account
    /// in the calculations by GSAR or etc. as the gravity load. This feature has to be available for future feature usage.
    /// </summary>
    [Obsolete("Soon will be obsolete when multiple L files will be implemented for everything.")]
    public class GravityLoadsAppender
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        /// <summary>
        /// The L file name is the prefix, then 'L', the superelement number and '.FEM'. For
        /// example, prefix 'Run_' with superelement 2 gives 'Run_L2.FEM' in workingDirectory. The
        /// gravity value is written unchanged into every card.
        /// </summary>
        public static void AddGravityLoads(string workingDirectory, string loadFilePrefix, string sFileName, double gravity, int femSuperElementNumber = 1)
        {
            Discretization discretization = DiscretizationReader.Read(Path.Combine(workingDirectory, sFileName));

            var femFile = Path.Combine(workingDirectory, loadFilePrefix + $"L{femSuperElementNumber}.FEM");

            if (Log.IsDebugEnabled)
            {
                // The S-file path in this message is built only for logging, by replacing '_L'
                // with '_S' in the prefix; the file actually read is sFileName.
                Log.Debug($"Add BGRAV to '{femFile}' with Index.End: {discretization.Index.End}, from S-File: {Path.Combine(workingDirectory, Regex.Replace(loadFilePrefix, "_L", "_S"))}");
            }

            if (!AddBgravCardsByCopiedFile(femFile, discretization.Index.End, gravity))
            {
                Log.Error("No BGRAV cards added to '" + femFile + "'");
            }
        }

        /// <summary>
        /// In this card template '#' is replaced by the load case number and '%' by the gravity
        /// value, both formatted by ConvertDoubleToString.ToFitInSinFormat. The other fields are
        /// written exactly as shown.
        /// </summary>
        const string BgravCard1 = "BGRAV    #  0.00000000E+00  0.00000000E+00  0.00000000E+00";
        const string BgravCard2 = "          0.00000000E+00  0.00000000E+00 %";

        /// <summary>
        /// Returns true once the .tmp copy has replaced the source file. Any exception is logged
        /// and returned as false; because the move is the last step, the source file is only
        /// replaced when every earlier step succeeded.
        /// </summary>
        internal static bool AddBgravCardsByCopiedFile(string sourceFile, int numberOfLoadCases, double gravity)
        {
            StreamWriter? streamWriter = null;
            StreamReader? streamReader = null;

            try
            {
                var outputFile = sourceFile + ".tmp";

                streamReader = FileUtils.StreamWithRetry<StreamReader>(sourceFile, 5);
                streamWriter = FileUtils.StreamWriterWithRetry(Path.Combine(outputFile), false);

                string? line;
                string? iendCard = null;
                while ((line = streamReader.ReadLine()) != null)
                {
                    // The IEND card is held back and written after the new cards, so the
                    // regenerated BGRAV cards end up in front of it at the end of the file.
                    if (line.StartsWith("IEND"))
                    {
                        iendCard = line;
                        continue;
                    }

                    if (line.StartsWith("BGRAV"))
                    {
                        // A card whose first value is at most numberOfLoadCases is dropped
                        // together with the line after it, matching the two-line layout written by
                        // GetBgravCard, because it is regenerated below. Cards for higher load
                        // cases are copied through.
                        if (Nodes.ConvertCardToArray(line, 8)[0] <= numberOfLoadCases)
                        {
                            streamReader.ReadLine(); //overwrite old card
                            continue;
                        }
                    }

                    streamWriter.WriteLine(line);
                }

                streamReader.Close();

                //write new cards
                AddBgravCardsByCopiedFile(streamWriter, numberOfLoadCases, gravity);

                //rewrite iend card
                streamWriter.WriteLine(iendCard);

                streamWriter.Flush();
                streamWriter.Close();

                // The overwrite flag lets the .tmp copy replace the existing file. The reader was
                // closed earlier, so the source is not held open during the move.
                File.Move(outputFile, sourceFile, true);

                return true;
            }
            catch (Exception ex)
            {
                Log.Error("AddBgravCardsByCopiedFile Exception: ", ex);
                return false;
            }
            finally
            {
                // Ensures both streams are closed when an exception skips the explicit Close
                // calls; closing an already closed stream has no further effect.
                streamWriter?.Close();
                streamReader?.Close();
            }
        }

        private static void AddBgravCardsByCopiedFile(StreamWriter writer, int numberOfLoadCases, double gravity)
        {
            // Writes load cases 1 through numberOfLoadCases in order, and nothing when the count
            // is zero or negative. For example, a count of 3 gives three two-line cards, for load
            // cases 1, 2 and 3.
            for (int loadCaseNo = 1; loadCaseNo <= numberOfLoadCases; loadCaseNo++)
            {
                writer.WriteLine(GetBgravCard(loadCaseNo, gravity));
            }
        }

        /// <summary>
        /// The first argument here is the single load case number for this card, as passed by the
        /// loop above.
        /// </summary>
        private static string GetBgravCard(int numberOfLoadCases, double gravity)
        {
            var loadCase = ConvertDoubleToString.ToFitInSinFormat(numberOfLoadCases);
            var value = ConvertDoubleToString.ToFitInSinFormat(gravity);
            return BgravCard1.Replace("#", loadCase) + Environment.NewLine + BgravCard2.Replace("%", value);
        }
    }
}
