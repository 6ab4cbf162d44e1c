/*
 * Writes two gravity input files from one GravityFileModel and reports whether both writes
 * succeeded. AddFilesForGravity first calls CreateLFile, which writes a SIF stream of two BGRAV
 * cards carrying only the Z gravity value, then an IEND card. It then calls CreateSFile, which
 * copies the LOHI command content from a source S-file into a new S-file with a time range and a
 * loads specification. The two writes do not depend on each other.
 */
using System.IO;
using System.Reflection;
using MELVENIX.Sesam.Sif.Decoder;
using MELVENIX.Sesam.SifApi.Core;
using MELVENIX.Sesam.Wind.InputCreator.Sestra.SFile;
using MELVENIX.Sesam.Wind.Logger;

namespace MELVENIX.Sesam.Wind.InputCreator.Sestra.Gravity
{
    public static class GravityLoadsGenerator
    {
        private static readonly ISWiMLog Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);

        public static bool AddFilesForGravity(GravityFileModel model)
        {   
            // Step numbers 1 and 2 become the first field of the two BGRAV cards; the five zeros
            // between step and gravityZ leave the other fields empty.
            var lOut = CreateLFile(model.LFileOutputPath, model.GravityZ, 1, 2);
            var sOut = CreateSFile(model);
            Log.Debug("Generated gravity loads.");
            
            // Both files are written before the results are combined, so a failed L-file does not
            // stop the S-file from being written.
            return lOut && sOut;           
        }

        internal static bool CreateLFile(string gravityFilePath, double gravityZ, double firstStepNumber, double lastStepNumber)
        {
            using (var sifWriter = new SifWriter(System.IO.File.Create(gravityFilePath)))
            {
                var bGraw1 = new SifData("BGRAV", new double[] { firstStepNumber, 0, 0, 0, 0, 0, gravityZ });
                sifWriter.WriteCard(bGraw1, false);
                var bGraw2 = new SifData("BGRAV", new double[] { lastStepNumber, 0, 0, 0, 0, 0, gravityZ });
                sifWriter.WriteCard(bGraw2, false);
                //Just array of 4 zeros without variables
                var ieand = new SifData("IEND", new double[4]);
                sifWriter.WriteCard(ieand, false);
                // This runs inside the using block, so it only checks that the file exists, not
                // that the writer has finished.
                return File.Exists(gravityFilePath);
            }
        }

        internal static bool CreateSFile(GravityFileModel model)
        {
            // The null-forgiving operator only silences the compiler, so a null result is passed
            // on as it is.
            var lohiCommandContent = SFileReader.ReadCommandContent(model.SourceSFilePath, "LOHI")!;

            var sfileModel = new SFileModel()
            {
                LohiCommandContent = lohiCommandContent,
                TimeSpecification = TimeSpecification.Create(
                    model.FirstTimeStep,
                    Sesam.Wind.Helpers.Math.Basics.DoubleSubtract(model.LastTimeStep, model.FirstTimeStep),
                    model.LastTimeStep),
                LoadsSpecification = new LoadsSpecification(2),
            };
            return SFileWriter.WriteSFile(model.SFileOutputPath, sfileModel);
        }
    }
}
