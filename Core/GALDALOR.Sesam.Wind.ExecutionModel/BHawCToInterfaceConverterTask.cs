/*
 * Converts the load case's chosen BHawC time series into an interface file in the project
 * directory using BHawCToWindConverter. When ManualChannelInput is set, the six force and moment
 * channels are given by hand. Every failure goes through Fail, which records the message on the
 * combination and then logs and throws.
 */
using GALDALOR.Sesam.Commons.ExecutionModel;
using GALDALOR.Sesam.Wind.ExecutionModel.Helpers;
using MELVENIX.Sesam.Wind.Converters.BHawCToWind;
using MELVENIX.Sesam.Wind.Helpers.File;
using OBBEBEX.One.TaskExecution.ExecutionModel;

namespace GALDALOR.Sesam.Wind.ExecutionModel
{
    /// <summary>
    /// Converts a BHawC time series (.dat, channels from its .sel file or chosen by hand) to an
    /// interface (.wind) file in the project folder, as the VTS/Flex5 converter does for VTS files.
    /// </summary>
    public class BHawCToInterfaceConverterTask : SesamExecutableTask<SesamWindLoadcase>
    {
        private const string ExplicitlyGivenApplicationName = "BHawC to .interface Converter";

        private readonly BHawCToWindConverter converter = new BHawCToWindConverter();

        protected override void ExecuteTask(IScope scope, SesamWindLoadcase lc)
        {
            var input = lc.BHawCAndVtsToInterfaceContext;
            // A missing context or a missing file fails before any conversion, and the message
            // uses input?. because input may be null.
            if (input == null || !File.Exists(input.FileToConvert))
                Fail(lc, $"BHawC input file could not be found '{input?.FileToConvert}'");
            SetJobStatus(lc, scope, "Converting BHawC to Interface");

            // Any existing file at the target path is deleted first, so the later File.Exists
            // check reflects this run only.
            var interfaceFile = Path.Combine(lc.ProjectDirectory, converter.GenerateWindFileName(input.FileToConvert));
            FileUtils.TryToDeleteFile(interfaceFile);
            var message = input.ManualChannelInput
                ? converter.Convert(input.FileToConvert, interfaceFile, Tuple.Create(input.UserDefinedFx, input.UserDefinedFy, input.UserDefinedFz, input.UserDefinedMx, input.UserDefinedMy, input.UserDefinedMz))
                : converter.Convert(input.FileToConvert, interfaceFile);
            // A message starting with "Could not" counts as failure even if a file was written.
            // Otherwise a missing file fails with its path.
            if (message.StartsWith("Could not") || !File.Exists(interfaceFile))
                Fail(lc, message.StartsWith("Could not") ? message : $"File could not be created. '{interfaceFile}'");

            scope.Progress = 1;
            scope.Status = message;
            scope.Update();
        }

        /// <summary>
        /// The job status is set only when the load case has a combination.
        /// </summary>
        private static void Fail(SesamWindLoadcase lc, string message)
        {
            if (lc.Combination != null)
                lc.Combination.JobStatus = message;
            LogAndThrowException(message, lc.WorkingDirectory, ExplicitlyGivenApplicationName, nameof(ExecuteTask));
        }
    }
}
