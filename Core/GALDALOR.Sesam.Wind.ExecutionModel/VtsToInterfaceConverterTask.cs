/*
 * Converts the VTS/Flex5 file named in the load case's context into an interface file in the
 * project directory, using BHawCToWindConverter. PreExecute sets the status on the scope and on
 * the combination. ExecuteTask validates the context and input file, deletes any earlier output,
 * runs the converter with either user-defined channel mappings or its defaults, then checks the
 * returned message and the created file before reporting completion. Every failure writes its
 * message to the combination status and goes through LogAndThrowException.
 */
using System;
using System.IO;
using System.Reflection;
using MELVENIX.Sesam.Wind.Converters.BHawCToWind;
using MELVENIX.Sesam.Wind.Helpers.File;
using MELVENIX.Sesam.Wind.Logger;
using GALDALOR.Sesam.ExecutionModel;
using GALDALOR.Sesam.Commons.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace GALDALOR.Sesam.Wind.ExecutionModel
{
    public class VtsToInterfaceConverterTask : SesamExecutableTask<SesamWindLoadcase>
    {
        /// <summary>
        /// One converter per task instance, used both to name the output and to convert.
        /// </summary>
        private readonly BHawCToWindConverter bHawCToWindConverter = new BHawCToWindConverter();
        private static readonly ISWiMLog Log;

        private const string ExplicitlyGivenApplicationName =
            "VTS/Flex5 to .interface Converter";

        static VtsToInterfaceConverterTask()
        {
            Log = LoggerFactory.CreateLogger(MethodBase.GetCurrentMethod()?.DeclaringType);
        }

        protected override void PreExecute(IScope scope, object context)
        {
            SetJobStatus(ExecutionFileHelper.GetLc(context), scope);
        }

        private static void SetJobStatus(SesamWindLoadcase lc, IScope scope)
        {
            // With no combination, the scope status is not set either.
            if(lc.Combination == null)
                return;

            scope.Status = "Converting VTS/Flex5 to Interface";
            lc.Combination.JobStatus = "Converting VTS/Flex5 to Interface";
        }

        protected override void ExecuteTask(IScope scope, SesamWindLoadcase lc)
        {
            if (Log.IsDebugEnabled)
                Log.Debug(nameof(ExecuteTask));

            // A null context and a missing input file are each reported through
            // StatusAndLogAndThrowException before any conversion starts.
            if (lc.BHawCAndVtsToInterfaceContext == null)
            {
                StatusAndLogAndThrowException(lc, "VTS/Flex5 context is empty.");
            }
            if (!File.Exists(lc.BHawCAndVtsToInterfaceContext.FileToConvert))
            {
                StatusAndLogAndThrowException(lc, "VTS/Flex5 input file file could not be found '" + lc.BHawCAndVtsToInterfaceContext.FileToConvert + "'");
            }

            // The output name is derived from the input name and placed in the project directory,
            // not the working directory; any earlier file at that path is deleted next.
            var interfaceFile = Path.Combine(lc.ProjectDirectory, bHawCToWindConverter.GenerateWindFileName(lc.BHawCAndVtsToInterfaceContext.FileToConvert));

            // Delete old file if exists
            FileUtils.TryToDeleteFile(interfaceFile);

            string measage;
            // In manual mode, six user-chosen channel indices (Fx, Fy, Fz, Mx, My, Mz) are passed
            // as a tuple; otherwise the converter uses its own mapping.
            if (lc.BHawCAndVtsToInterfaceContext.ManualChannelInput)
            {
                Tuple<int, int, int, int, int, int> userDefinedAndActualMappings = new Tuple<int, int, int, int, int, int>
                   (
                        lc.BHawCAndVtsToInterfaceContext.UserDefinedFx,
                        lc.BHawCAndVtsToInterfaceContext.UserDefinedFy,
                        lc.BHawCAndVtsToInterfaceContext.UserDefinedFz,
                        lc.BHawCAndVtsToInterfaceContext.UserDefinedMx,
                        lc.BHawCAndVtsToInterfaceContext.UserDefinedMy,
                        lc.BHawCAndVtsToInterfaceContext.UserDefinedMz
                    );

                measage = bHawCToWindConverter.ConvertToVts(
                    lc.BHawCAndVtsToInterfaceContext.FileToConvert,
                    interfaceFile,
                    userDefinedAndActualMappings);
            }
            else
            {
                measage = bHawCToWindConverter.ConvertToVts(
                    lc.BHawCAndVtsToInterfaceContext.FileToConvert,
                    interfaceFile);
            }

            // The converter reports failure through its message text; this prefix check is
            // case-sensitive, and any other message is later shown as the scope status.
            if (measage.StartsWith("Could not"))
                StatusAndLogAndThrowException(lc, measage);

            // The earlier delete means this check only passes if the converter itself wrote the
            // file.
            if (!File.Exists(interfaceFile))
            {
                StatusAndLogAndThrowException(lc, "File could not be created. '" + interfaceFile + "'");
            }

            // Full progress and the converter's message are published together by Update.
            scope.Progress = 1;
            scope.Status = measage;
            scope.Update();
        }

        /// <summary>
        /// Puts the message on the combination status when one exists, then logs and throws with
        /// ExecuteTask as the method name.
        /// </summary>
        private static void StatusAndLogAndThrowException(SesamWindLoadcase lc, string msg)
        {
            if (lc.Combination != null)
                lc.Combination.JobStatus = msg;
            LogAndThrowException(msg, lc.WorkingDirectory, ExplicitlyGivenApplicationName, nameof(ExecuteTask));
        }
    }
}
